using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace COFEE
{
	public class Buffer
	{
		public const int size = 1;
		private object[] buffer = new object[size];
		private int putpos = 0;
		private int getpos = 0;
		private int number = 0;
    /// <summary>
    /// Synchronized locks on this instance, which Monitor.Wait and Pulse require; a full buffer
    /// makes the caller wait for a Get.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void Put(object value) 						// put item into the buffer
		{
			// Rechecked after each wake, since the pulse may have been meant for another waiter.
			while (number == size)
			{
				Console.WriteLine("Cannot put -- Buffer full");
				Monitor.Wait(this);
			}
			++number;
			buffer[putpos] = value;
			Console.WriteLine("Put " + value);
			// With size 1 the modulo keeps both positions at 0.
			putpos = (putpos + 1) % size;
			// The count only reaches 1 from empty, so this wakes the consumers waiting in Get.
			if (number == 1)
				Monitor.PulseAll(this);
		}
    [MethodImpl(MethodImplOptions.Synchronized)]
	  public object Get() 								// take item out of the buffer
		{
			while (number == 0)
			{
				Console.WriteLine("Buffer empty");
				Monitor.Wait(this);
			}
			--number;
			object value = buffer[getpos];
			Console.WriteLine("Get " + value);
			getpos = (getpos + 1) % size;
			// Reaching 0 means a slot was freed, so this wakes the producers waiting in Put.
			if (number == 0)
				Monitor.PulseAll(this);
			return value;
		}
	}
}

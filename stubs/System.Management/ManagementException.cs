// Stand-in for System.Management (WMI), which Mono does not implement: the error WMI throws.
namespace System.Management
{
	public class ManagementException : Exception
	{
		public ManagementException(string message) : base(message)
		{
		}
	}
}

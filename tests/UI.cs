using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace COFEE.Tests
{
	/// <summary>
	/// Drives forms as a user does: reads their controls and answers the dialogs they open.
	/// </summary>
	public static class UI
	{
		public static object Get(object o, string field)
		{
			return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		public static void Click(object o, string button)
		{
			((Button)Get(o, button)).PerformClick();
		}

		/// <summary>
		/// Runs the action while each dialog it opens is answered: a message box is closed and its
		/// text returned in the list, any other form is handed to answer. What answer throws closes
		/// its dialog and is thrown again once the action returns.
		/// </summary>
		public static ArrayList Answer(Action action, Action<Form> answer)
		{
			ArrayList messages = new ArrayList();
			Exception failure = null;
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form f in new ArrayList(Application.OpenForms))
				{
					if (!f.Modal)
						continue;
					if (f.GetType().Name == "MessageBoxForm")
					{
						messages.Add(Get(f, "msgbox_text"));
						f.DialogResult = DialogResult.Yes;
						f.Close();
					}
					else if (answer != null)
					{
						// Answered after the tick, so that a message box the answer opens is
						// closed by the next one.
						Form dialog = f;
						f.BeginInvoke(new MethodInvoker(delegate
						{
							try
							{
								if (!dialog.IsDisposed && dialog.Visible)
									answer(dialog);
							}
							catch (Exception e)
							{
								failure = e;
								dialog.Close();
							}
						}));
					}
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Stop();
			}
			if (failure != null)
				throw failure;
			return messages;
		}
	}
}

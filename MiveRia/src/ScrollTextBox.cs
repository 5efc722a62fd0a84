using System;
using System.Windows.Forms;

namespace MiveRia
{
	/// <summary>
	/// A TextBox whose window messages are raised to listeners first.
	/// </summary>
	public class ScrollTextBox : TextBox
	{
		// Define a new delegate type. 
		public delegate void WndProcEvent (ref Message m);

		// This is a class member of type Delegate. With the 
		// addition and removal of event handlers (implemented with 
		// the += and -= operators), the contents of this list change.
		public event WndProcEvent ProcessMessage;

		// Override WndProc to pass every window message to the listeners
		protected override void WndProc (ref Message m)
		{
			if (ProcessMessage != null) {
				// Handlers run before base handling and get the message by reference, so a handler
				// can change m before the TextBox sees it.
				ProcessMessage (ref m);
			}
			// Let the base class handle the message
			base.WndProc (ref m);
		}
	}
}

using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ZENVELOR.CommonForms
{
    /// <summary>
    /// Shows what is logged in a text box of a form (the task log of TaskFrm) while a job runs; a
    /// write from another thread is passed to the form's thread.
    /// </summary>
    public class TextBoxTraceListener : TraceListener
    {
        private readonly TextBoxBase textBox;

        public TextBoxTraceListener(TextBoxBase textBox) : base("TextBoxTraceListener")
        {
            this.textBox = textBox;
        }

        public override void Write(string message)
        {
            if (textBox.IsDisposed)
                return;
            if (textBox.InvokeRequired)
            {
                textBox.BeginInvoke(new Action<string>(Write), message);
                return;
            }
            textBox.AppendText(message);
        }

        public override void WriteLine(string message)
        {
            Write(message + Environment.NewLine);
        }
    }
}

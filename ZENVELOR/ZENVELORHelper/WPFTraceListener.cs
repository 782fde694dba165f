using System.ComponentModel;
using System.Diagnostics;
using System.Text;

namespace ZENVELORHelper
{
    /// <summary>
    /// A trace listener that keeps what is written to it in Trace and raises PropertyChanged
    /// ("Trace") on each write, so a view model can show the log of a running conversion.
    /// It needs no WPF and runs wherever the calculation runs.
    /// </summary>
    public class WPFTraceListener : TraceListener, INotifyPropertyChanged
    {
        readonly StringBuilder _trace = new StringBuilder();

        public WPFTraceListener() : base("WPFTraceListener")
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Everything written so far.</summary>
        public string Trace
        {
            get { lock (_trace) return _trace.ToString(); }
        }

        public override void Write(string message)
        {
            lock (_trace) _trace.Append(message);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Trace)));
        }

        public override void WriteLine(string message)
        {
            Write(message + System.Environment.NewLine);
        }
    }
}

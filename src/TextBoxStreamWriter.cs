using System.IO;
using System.Text;
using System.Windows.Forms;

namespace FirmwareTool
{
    /// <summary>
    /// A TextWriter that appends everything written to it to a TextBox. The base class's other
    /// Write overloads end up calling Write(char).
    /// </summary>
    public class TextBoxStreamWriter : TextWriter
    {
        // Setup the function pointer (delegate) for the _output.AppendText wrapper SetText
        private delegate void SetTextCallback(string text);
        private TextBox _output = null;

        /// <summary>
        /// Redirects the output from console.write to a specific textbox
        /// </summary>
        /// <param name="output">desired output textbox location</param>
        public TextBoxStreamWriter(TextBox output)
        {
            _output = output;
        }

        /// <summary>
        /// Write the character to the textbox
        /// </summary>
        /// <param name="value">character to be written to the textbox</param>
        public override void Write(char value)
        {
            base.Write(value);

            // Required when called by a thread other than the control creator
            if (_output.InvokeRequired)
            {
                // Each character is posted on its own. Posted calls run in the order they were
                // queued, so the text stays in order.
                MethodInvoker d = new MethodInvoker(() => _output.AppendText(value.ToString()));
                _output.BeginInvoke(d);
            }
            else
                _output.AppendText(value.ToString());
        }

        /// <summary>
        /// Necesary to use TextBoxStreamWriter. Instructs the writer how to handle text input.
        /// </summary>
        public override Encoding Encoding => Encoding.UTF8;
    }
}

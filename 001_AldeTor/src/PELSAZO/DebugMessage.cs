/*
 * Writes log lines to the System.Diagnostics trace listeners, each prefixed with an application
 * name and a local timestamp. The name is set in the constructor and can be changed through
 * appName.
 */
using System;

namespace PELSAZO
{
    public class DebugMessage
    {
        public DebugMessage(string inputAppName)
        {
            _appName = inputAppName;
        }

        private string _appName { get; set; }
        public string appName
        {
            get
            {
                return _appName;
            }
            set
            {
                _appName = value; ;
            }
        }

        public void printlog(string input)
        {
            // The ffff format adds four fractional-second digits, which keeps entries logged
            // within the same second apart.
            System.Diagnostics.Trace.WriteLine("<" + appName + " " + DateTime.Now.ToString("yyyy/MM/dd-HH:mm:ss.ffff") + "> " + input);
        }

    }
}

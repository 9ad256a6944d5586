/*
 * Turns analytics events into single log lines. The two shorter overloads wrap their arguments in
 * a Param array and pass it to the third, which appends each parameter as name=value after the
 * event name and writes the line with Debug.Log.
 */
using System.Text;
using UnityEngine;

namespace Core.Analytics
{
    /// <summary>
    /// Analytics services are not rebuilt: each event is one log line with its name and parameters.
    /// </summary>
    public static class Dispatcher
    {
        public class Param
        {
            public string name;
            public string value;

            public Param()
            {
            }

            public Param(string name, string value)
            {
                this.name = name;
                this.value = value;
            }
        }

        public static void SendEvent(string eventName)
        {
            // An empty array gives the event name alone, as in "Analytics event: level_start".
            SendEvent(eventName, new Param[0]);
        }

        public static void SendEvent(string eventName, string paramName, string paramValue)
        {
            SendEvent(eventName, new[] { new Param(paramName, paramValue) });
        }

        public static void SendEvent(string eventName, Param[] eventParams)
        {
            StringBuilder line = new StringBuilder("Analytics event: ").Append(eventName);
            foreach (Param param in eventParams)
            {
                // Name and value go in unquoted; a null one appends nothing. Name "level" with
                // value "3" adds " level=3".
                line.Append(' ').Append(param.name).Append('=').Append(param.value);
            }
            Debug.Log(line.ToString());
        }
    }
}

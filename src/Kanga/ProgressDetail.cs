/*
 * Holds a status string, a completion value and partial data for one progress report.
 */
using System.Collections;

namespace Kanga
{
    public class ProgressDetail
    {
        public string status;
        public float completion;
        public Hashtable partialData;
    }
}

/*
 * Defines a seven-level message severity scale, where lower values are more severe, and a struct
 * of per-category message counts.
 */
using System.Windows.Forms;

namespace APPToProcore
{
    enum MessageType
    {
        eSeriousError = 0,
        eError = 1,
        eWarning = 2,
        eSummary = 3,
        eInformation = 4,
        eChange = 5,
        eDebug = 6
    };

    public struct  LogStats
    {
        internal int MessageCount;
        internal int ErrorCount;
        internal int WarnignCount;
        internal int ChangeCount;
    };
}

/*
 * Gives the local time zone's UTC offset at a given date, used by QueueOptions' date formatters.
 */
namespace Mivoza.Pdf.NetStandard {
    using System;

    internal class ViewStream {
        public ViewStream() {
        }

        internal static TimeSpan GetLocalUtcOffset(System.DateTime currentCancel) {
            return System.TimeZoneInfo.Local.GetUtcOffset(currentCancel);
        }
    }
}

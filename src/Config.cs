/*
 * Bit flags for printer status and for installed connection modules. Each constant is a distinct
 * power of two, so several can be OR-ed into one int and tested with &. For example,
 * EVENT_HEADOPEN | EVENT_PAUSE is 1 + 65536 = 65537.
 */
namespace Link.Touch.Framework.Printer
{
    /// <summary>
    /// 印表機狀態值與選配模組值的位元定義
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// Zero carries no bit, so "no event" is checked by comparing the whole value to EVENT_NONE
        /// rather than with &amp;.
        /// </summary>
        public const int EVENT_NONE = 0;
        public const int EVENT_HEADOPEN = 1 << 0;
        public const int EVENT_LABELERROR = 1 << 1;
        public const int EVENT_LABELOUT = 1 << 2;
        public const int EVENT_RIBBONERROR = 1 << 3;
        public const int EVENT_RIBBONOUT = 1 << 4;
        public const int EVENT_GAPOUT = 1 << 5;
        public const int EVENT_BATLOW = 1 << 6;
        public const int EVENT_POWERERROR = 1 << 7;
        public const int EVENT_MEM_NOCAPACITY = 1 << 8;
        public const int EVENT_SDLOCK = 1 << 9;
        public const int EVENT_CUTTERJAM = 1 << 10;
        public const int EVENT_SDNO = 1 << 11;
        public const int EVENT_NOPEELER = 1 << 12;
        public const int EVENT_NOCUTTER = 1 << 13;
        public const int EVENT_NOTPH = 1 << 14;
        public const int EVENT_DEMAND = 1 << 15;
        public const int EVENT_PAUSE = 1 << 16;

        /// <summary>
        /// Option flags reuse bits 0 to 2 of the status group, so a value must be read against the
        /// group it came from. All three modules together give 7.
        /// </summary>
        public const int SET_OPTION_DEVICE_BT = 1 << 0;
        public const int SET_OPTION_DEVICE_WIFI = 1 << 1;
        public const int SET_OPTION_DEVICE_ETH = 1 << 2;
    }
}

/*
 * Shared string settings: open and closed status codes, plus one id value.
 */
namespace M_Model.GlobalParams
{
    public static class ParamValue
    {
        public const string ValueIotOpenStatus = "1";
        public const string ValueIotCloseStatus = "0";
    }

    public static class Public
    {
        /// <summary>
        /// Static but not const, so any code may reassign it.
        /// </summary>
        public static string OpId = "IOT_IA";
    }
}

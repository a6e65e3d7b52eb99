/*
 * Plain data holders with settable properties for table-clearing settings, goods lines, people and
 * IP location, plus two classes without members.
 */
using System.Drawing;

namespace M_Model
{
    /// <summary>
    /// 清台设置
    /// </summary>
    public class M_ClearTable
    {
        public int Index { get; set; }

        public int TimeSpan { get; set; }

        public int Way { get; set; }

        public int Step { get; set; }

        public M_HotKey KeyGroup { get; set; }

        /// <summary>
        /// Nullable, so null can stand for no position, distinct from Point(0, 0).
        /// </summary>
        public Point? Location { get; set; }

        public bool EnableHuitian { get; set; }
    }

    public class M_Goods
    {
        public string goodsCode { get; set; }

        public string goodsName { get; set; }

        /// <summary>
        /// Decimal, so fractional quantities can be represented.
        /// </summary>
        public decimal goodsCount { get; set; }

        public decimal goodsPrice { get; set; }
    }

    public class M_People
    {
        public string RealName { get; set; }

        public string RollName { get; set; }
    }

    public class M_IPAdress
    {
        public string Ip { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string Area { get; set; }
    }

    public class M_TicketSet
    {
    }

    public class M_ScanCodeKey_Map
    {
    }
}

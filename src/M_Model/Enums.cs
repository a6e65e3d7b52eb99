namespace M_Model
{
    /// <summary>
    /// 支付结果：WCXD 未查询到结果，E 失败，R 需要重新查询，S 成功
    /// </summary>
    public enum PayResult
    {
        WCXD,
        E,
        R,
        S
    }

    public enum SubTradeStatus
    {
        WCXD,
        PAYING,
        COMPLETE,
        REFUNDING,
        ALL_REFUND,
        PART_REFUND,
        CLOSE,
        CANCEL,
        FAILED
    }

    /// <summary>
    /// 打印机类型：LPT 并口，NetPort 网口
    /// </summary>
    public enum M_PrinterType
    {
        LPT,
        NetPort
    }

    /// <summary>
    /// 金额识别方式：OCR，串口，窗口读取
    /// </summary>
    public enum M_RecoginzeMoneyType
    {
        OCR,
        SerialPort,
        WindowRead
    }

    public enum DisturbImage
    {
        None,
        Point,
        Line,
        PointAndLine
    }
}

// GlobalParams used the way the cashier client uses it: a setting, a hot key, and a login, payment, order query and
// refund against the platform stand-in of stubs/ (start it first; see README).
// Usage: Example.exe [user] [password] [amount]
using System;
using System.Collections.Generic;
using System.Globalization;
using GlobalParams;
using M_Model;

public static class Program
{
    public static int Main(string[] args)
    {
        string user = args.Length > 0 ? args[0] : "cashier01";
        string password = args.Length > 1 ? args[1] : "123456";
        // The invariant culture makes "12.50" parse the same on any machine; a malformed third
        // argument throws FormatException before any other step runs.
        decimal amount = args.Length > 2 ? decimal.Parse(args[2], CultureInfo.InvariantCulture) : 12.50m;

        GlobalStatic settings = GlobalStatic.Instance;
        settings.ScanCodeTimeOut = 80;
        Console.WriteLine("ScanCodeTimeOut: " + settings.ScanCodeTimeOut);

        M_HotKey hotKey = "ControlKey+A".ConvertHotKey();
        Console.WriteLine("hot key: " + hotKey.GetHotKeyChar() + " = " + hotKey.GetHotKeyCode());

        HttpUtil http = HttpUtil.Instance;
        string error;
        bool netErr;
        // A refused login ends the run with exit code 1 and prints the text left in error; netErr
        // is read by nothing here.
        if (!http.Login(user, password, out error, out netErr))
        {
            Console.WriteLine("login refused: " + error);
            return 1;
        }
        Console.WriteLine("login: " + user);

        string orderNo, transIndex, operatorName;
        SubTradeStatus status;
        var goods = new List<M_Goods> { new M_Goods { goodsCode = "G001", goodsName = "矿泉水", goodsCount = 1, goodsPrice = amount } };
        // The orderNo filled in here drives both the status query and the refund below, which run
        // whatever PayResult comes back.
        PayResult pay = http.Pay("280000000000000001", amount, goods, out orderNo, out transIndex, out error, out status, out operatorName);
        Console.WriteLine("pay " + amount.ToString("f2") + ": " + pay + " order " + orderNo + " " + error);

        string disAmount, merPaidin, payAmount;
        // transIndex, status, error and operatorName are reused, so the values from the payment
        // are overwritten by the query's.
        http.QueryOrderStatus(orderNo, out transIndex, out status, out error, out operatorName, out disAmount, out merPaidin, out payAmount);
        Console.WriteLine("order " + orderNo + ": " + status + ", paid " + payAmount);

        string refundNo;
        // Half the amount, rounded to cents with Math.Round's default to-even rule: 12.50 gives
        // 6.25, and 12.55 gives 6.275, which rounds to 6.28.
        PayResult refund = http.RefundMoney(Math.Round(amount / 2, 2), orderNo, "", out refundNo, out error);
        Console.WriteLine("refund " + Math.Round(amount / 2, 2).ToString("f2") + ": " + refund + " " + refundNo + " " + error);
        return 0;
    }
}

// Stand-in of the SK T-store billing SDK's receipt (TStoreReceipt): the fields of a receipt as TStoreReceiptParse
// fills them from its JSON. It only holds data; it checks nothing, so no receipt is taken as valid here.
using System.Collections.Generic;

/// <summary>
/// A T-store purchase receipt: its status and the products it covers.
/// </summary>
public class TStoreReceipt
{
    /// <summary>
    /// One bought product of the receipt.
    /// </summary>
    public class Product
    {
        public string log_time;
        public string appid;
        public string product_id;
        public int charge_amount;
        public string tid;
        public string detail_pname;
        public string bp_info;
    }

    public int status;
    public string detail;
    public string message;
    public int count;
    public List<Product> product = new List<Product>();
}

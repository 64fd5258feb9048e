// Stand-in of the SK T-store billing SDK's command response (TStoreResponse): the fields of a response as
// TStoreResponseParser fills them from its JSON ({"api_version", "identifier", "method", "result": {"code",
// "message", "count", "txid", "receipt", "product": [...]}}). It only holds data.
using System.Collections.Generic;

/// <summary>
/// The answer of the T-store to a command (product info, purchase); result.code "0000" is success.
/// </summary>
public class TStoreResponse
{
    /// <summary>
    /// One product of a product-info answer.
    /// </summary>
    public class Product
    {
        public string id;
        public string name;
        public string kind;
        public double price;
        public string type;
    }

    /// <summary>
    /// The "result" object of a response.
    /// </summary>
    public class Result
    {
        public string code;
        public string message;
        public int count;
        public string txid;
        public string receipt;
        public List<Product> product;
    }

    public string api_version;
    public string identifier;
    public string method;
    public Result result = new Result();
}

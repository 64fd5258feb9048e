/// <summary>
/// Turns a receipt JSON string into a TStoreReceipt. ConvertFromJson reads the top-level status,
/// detail, message and count; then, when a product array exists, it builds one
/// TStoreReceipt.Product per entry and appends it to receipt.product. Each helper looks up one key
/// and falls back when the key is absent: null for strings and lists, and 0 for integers. Integers
/// are truncated from the parsed number, so 2.7 becomes 2. Without a product array, the receipt
/// returns with only the top-level fields set.
/// </summary>
public class TStoreReceiptParse
{
	/// @brief JSON [key] value as string
	private static string _GetString(JSONObject json, string name)
	{
		JSONObject jsonData = json.GetField(name);
		if(jsonData != null)
		{
			return jsonData.str;
		}

		return null;
	}

	/// @brief JSON [key] value as int
	private static int _GetInt(JSONObject json, string name)
	{
		JSONObject jsonData = json.GetField(name);
		if(jsonData != null)
		{
			return (int)jsonData.n;
		}

		return 0;
	}

	/// @brief JSON [key] value as ArrayList
	private static System.Collections.ArrayList _GetList(JSONObject json, string name)
	{
		JSONObject jsonData = json.GetField(name);
		if(jsonData != null)
		{
			return jsonData.list;
		}

		return null;
	}

	public static TStoreReceipt ConvertFromJson(string jscode)
	{
		TStoreReceipt receipt = new TStoreReceipt();
		JSONObject json = new JSONObject(jscode);

		receipt.status = _GetInt(json, "status");
		receipt.detail = _GetString(json, "detail");
		receipt.message = _GetString(json, "message");
		receipt.count = _GetInt(json, "count");

		System.Collections.ArrayList arrayList = _GetList(json, "product");
		if(arrayList == null)
		{
			return receipt;
		}

		foreach(JSONObject item in arrayList)
		{
			TStoreReceipt.Product product = new TStoreReceipt.Product();

			product.log_time = _GetString(item, "log_time");
			product.appid = _GetString(item, "appid");
			product.product_id = _GetString(item, "product_id");
			product.charge_amount = _GetInt(item, "charge_amount");
			product.tid = _GetString(item, "tid");
			product.detail_pname = _GetString(item, "detail_pname");
			product.bp_info = _GetString(item, "bp_info");

			receipt.product.Add(product);
		}

		return receipt;
	}
}

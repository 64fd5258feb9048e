/*
 * Turns the JSON payload of a store plugin reply into a TStoreResponse. ConvertFromJson reads the
 * envelope fields and the nested result object, then fills the product list only for successful
 * replies. Each private helper reads one key and substitutes null, 0 or 0.0 when it is missing.
 */
using System.Collections.Generic;

class TStoreResponseParser
{
	/// @brief JsonData [key]¿¡ ÇØ´çÇÏ´Â °ªÀ»  string À¸·Î º¯È¯
	private static string _GetString(JSONObject json, string name)
	{
		JSONObject jsonData = json.GetField(name);
		if(jsonData != null)
		{
			return jsonData.str;
		}

		return null;
	}
	
	/// @brief JsonData [key]¿¡ ÇØ´çÇÏ´Â °ªÀ»  int ·Î º¯È¯
	private static int _GetInt(JSONObject json, string name)
	{
		JSONObject jsonData = json.GetField(name);
		if(jsonData != null)
		{
			// The cast truncates toward zero, so a count of 3.9 is stored as 3.
			return (int)jsonData.n;
		}
		
		return 0;
	}

	/// @brief JsonData [key]¿¡ ÇØ´çÇÏ´Â °ªÀ»  double ·Î º¯È¯
	private static double _GetDouble(JSONObject json, string name)
	{
		JSONObject jsonData = json.GetField(name);
		if(jsonData != null)
		{
			return jsonData.n;
		}
		
		return 0;
	}

	/// @brief JsonData [key]¿¡ ÇØ´çÇÏ´Â °ªÀ»  ArrayList º¯È¯
	private static System.Collections.ArrayList _GetList(JSONObject json, string name)
	{
		JSONObject jsonData = json.GetField(name);
		if(jsonData != null)
		{
			return jsonData.list;
		}

		return null;
	}

	public static TStoreResponse ConvertFromJson(string jscode)
	{
		/*
	    {
	      	"api_version": "1.1",
	      	"identifier": "Application Transaction ID",
	      	"method": "command-name",
	      	"result": {
	            "code": "0000",
	            "message": "result-desc"
	        }
		}
		*/
		TStoreResponse response = new TStoreResponse();
		JSONObject json = new JSONObject(jscode);

		response.api_version = _GetString(json, "api_version");
		response.identifier = _GetString(json, "identifier");
		response.method = _GetString(json, "method");

		JSONObject jsonData = json.GetField("result");
		response.result.code = _GetString(jsonData, "code");
		response.result.message = _GetString(jsonData, "message");
		response.result.count = _GetInt(jsonData, "count");
		response.result.txid = _GetString(jsonData, "txid");
		response.result.receipt = _GetString(jsonData, "receipt");

		System.Collections.ArrayList arrayList = _GetList(jsonData, "product");
		// The list is always replaced with a new, possibly empty one, so callers can take Count or
		// loop without a null check.
		response.result.product = new List<TStoreResponse.Product>();
		// Products are read only when the code is exactly "0000" and a product array exists. A
		// reply with code "9100", or with no code, returns an empty list even if it lists
		// products.
		if(response.result.code == null ||
		   string.Compare(response.result.code, "0000") != 0 ||
		   arrayList == null)
		{
			return response;
		}
		
		foreach(JSONObject item in arrayList)
		{	
			TStoreResponse.Product product = new TStoreResponse.Product();
			
			
			product.id = _GetString(item, "id");
			product.name = _GetString(item, "name");
			product.kind = _GetString(item, "kind");
			// Price is kept as a double, while id, name, kind and type fall back to null when
			// absent.
			product.price = _GetDouble(item, "price");
			product.type = _GetString(item, "type");

			response.result.product.Add(product);
		}

		return response;
	}
}

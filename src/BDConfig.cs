/// <summary>
/// Static settings for the BD payment side, held as plain public fields; nothing here computes or
/// checks them.
/// </summary>
public static class BDConfig
{
	public static string appId = "YOUR_BAIDU_APP_ID";
	public static string appKey = "YOUR_BAIDU_APP_KEY";
	// 支付接口调试功能开关,二方正式出包修改为 FALSE
	public static bool DEBUG = true;
	/**屏幕是否是横屏*/
	public static bool LANDSCAPE = true;
	// 游戏币与人民币的兑换比例
	public static int exchangeRatio = 1;
	// 游戏币名称
	public static string gamebiName = string.Empty;
}

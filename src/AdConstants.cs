using UnityEngine;


public class AdConstants	{

	/// <summary>
	/// Base URL that query parameters are appended to, which is why it ends in "?". A setting, like
	/// Constants.SERVER_URL: AD_ROTATOR_SERVER_URL in the environment, or assigning it.
	/// </summary>
	public static string AD_ROTATOR_SERVER_URL = System.Environment.GetEnvironmentVariable ("AD_ROTATOR_SERVER_URL") ?? "http://127.0.0.1:8080/?";

	public static readonly string appName = "fishadventureseasons";
	public static readonly string GAMEROOM_CONFIG_VERSION = "6";

	public static readonly int PIXEL_TO_UNIT = 100;

	/// <summary>
	/// CONFIG_VERSION is a string, and the *_VERSION store ids are ints.
	/// </summary>
	public static readonly string CONFIG_VERSION = "2";

	/// <summary>
	/// Downloaded full-screen ad images are stored here.
	/// </summary>
	public static readonly string SHOP_BACKGROUND_PATH = Application.persistentDataPath + "/backgrounds";

	public static readonly int GOOGLE_VERSION = 1;
	public static readonly int AMAZON_VERSION = 2;
	public static readonly int WINDOWS_VERSION = 3;
	public static readonly int IOS_VERSION = 4;

	public static readonly string WINDOWS_MARKET_URL = "http://www.windowsphone.com/en-us/store/app/bralano/7b3c5e1e-3f23-4a99-9f0c-3b21d165be1b";
	public static readonly string IOS_APP_STORE_URL = "https://itunes.apple.com/us/app/bralano-pet-game/id969934182?ls=1&mt=8";
	public static readonly string GOOGLE_PLAY_MARKET_URL = string.Empty;
	public static readonly string AMAZON_APP_STORE_URL = string.Empty;

}

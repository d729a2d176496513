using RestSharp;

// A request of the game's REST API (URRestClient) and of the center (sdk, cdkey): RestSharp's request that carries
// the login token of the session. The token goes in the "token" header of every request (the server reads
// it there), because some requests already send their own "token" parameter (a level's token, the cdkey's token).
public class URRestRequest : RestRequest
{
	// The center's token of the signed-in player (SparkSDKManager sets it at login and clears it at logout).
	public static string token;

	public URRestRequest (string resource) : base (resource)
	{
		if (token != null) {
			AddHeader ("token", token);
		}
	}
}

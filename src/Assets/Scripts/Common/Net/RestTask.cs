using RestSharp;

// One REST call as URRestClient's coroutines run it: Run sends the request on the task's client in the background;
// when the answer (or the failure) is in, response is set and finished becomes true, which the coroutine polls.
// interrupted is set by the caller when the call failed and its callback must not run.
public class RestTask<T> where T : new()
{
	public RestClient client;
	public IRestResponse<T> response;
	public volatile bool finished;
	public bool interrupted;

	private IRestRequest request;

	public RestTask (IRestRequest request)
	{
		this.request = request;
	}

	public void Run ()
	{
		finished = false;
		client.ExecuteAsync<T> (request, (r, handle) => {
			response = r;
			finished = true;
		});
	}
}

using UnityEngine;
using System.Collections;

// The game's client for its web server. After each request errorMessage is "" when the transport
// worked (else the WWW error) and responseData is the reply body; callers read both when the
// coroutine ends.
[System.Serializable]
public class serverController : MonoBehaviour
{
	public static serverController sc;
	public static string serverURL = "http://www.studio.example/wtd/";
	public static string errorMessage = string.Empty;
	public static string responseData = string.Empty;

	public virtual void Awake()
	{
		sc = this;
	}

	// Reply: the total count, then "name\twave" lines of the page, best first.
	public virtual IEnumerator GetHighWaves(int page, int perPage, string map, int difficulty)
	{
		WWW www = new WWW(serverURL + "gethighwaves?page=" + page + "&perPage=" + perPage + "&map=" + stringHelper.MakeURLParameter(map) + "&difficulty=" + difficulty);
		yield return www;
		ReadReply(www);
	}

	// Empty reply = stored; any text = refused.
	public virtual IEnumerator PostScore(string name, string map, string wave, string registrant, int difficulty)
	{
		WWWForm form = new WWWForm();
		form.AddField("name", name);
		form.AddField("map", map);
		form.AddField("wave", wave);
		form.AddField("registrant", registrant);
		form.AddField("difficulty", difficulty);
		WWW www = new WWW(serverURL + "postscore", form);
		yield return www;
		ReadReply(www);
	}

	// Called without waiting, so it runs its own coroutine: the maze's record count, leader and high
	// wave that GetMaps reports.
	public virtual void UpdateStats(int total, string leader, string highWave, string map, int difficulty)
	{
		StartCoroutine(SendStats(total, leader, highWave, map, difficulty));
	}

	private IEnumerator SendStats(int total, string leader, string highWave, string map, int difficulty)
	{
		WWWForm form = new WWWForm();
		form.AddField("total", total);
		form.AddField("leader", leader);
		form.AddField("highWave", highWave);
		form.AddField("map", map);
		form.AddField("difficulty", difficulty);
		WWW www = new WWW(serverURL + "updatestats", form);
		yield return www;
		ReadReply(www);
	}

	// order is id, total, wave or name. Reply: the total count, then rows of name, map, colour code,
	// total records, leader, high wave and registrant, tab-separated.
	public virtual IEnumerator GetMaps(int page, int perPage, string order, bool userOnly, string user, int difficulty)
	{
		WWW www = new WWW(serverURL + "getmaps?page=" + page + "&perPage=" + perPage + "&order=" + stringHelper.MakeURLParameter(order) + "&userOnly=" + (userOnly ? 1 : 0) + "&user=" + stringHelper.MakeURLParameter(user ?? string.Empty) + "&difficulty=" + difficulty);
		yield return www;
		ReadReply(www);
	}

	// Empty reply = shared; any text = refused.
	public virtual IEnumerator ShareMaze(string name, string map, string color, string registrant)
	{
		WWWForm form = new WWWForm();
		form.AddField("name", name);
		form.AddField("map", map);
		form.AddField("color", color);
		form.AddField("registrant", registrant);
		WWW www = new WWW(serverURL + "sharemaze", form);
		yield return www;
		ReadReply(www);
	}

	// Empty reply = removed; any text = refused.
	public virtual IEnumerator UnshareMaze(string map)
	{
		WWWForm form = new WWWForm();
		form.AddField("map", map);
		WWW www = new WWW(serverURL + "unsharemaze", form);
		yield return www;
		ReadReply(www);
	}

	private void ReadReply(WWW www)
	{
		errorMessage = www.error ?? string.Empty;
		responseData = www.text;
	}
}

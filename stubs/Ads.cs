// Stand-in for the ad service (an ad service is not rebuilt): it shows no ad; it records and
// prints each event, so that a run and a test can see it.
using System.Collections.Generic;

public enum ADType {
	SceneVideoAD
}

public enum ADSpot {
	Fail,
	Reset
}

public class ADInterface {
	public static readonly ADInterface Instance = new ADInterface ();

	/// <summary>
	/// Every event sent, as "type spot", in order.
	/// </summary>
	public readonly List<string> Events = new List<string> ();

	public void SendADEvent (ADType type, ADSpot spot) {
		this.Events.Add (type + " " + spot);
		System.Console.WriteLine ("[ad] " + type + " " + spot);
	}
}

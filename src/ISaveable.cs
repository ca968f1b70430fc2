namespace ZaldaTix.RollyBalls {
	using System.Collections.Generic;

	/// <summary>
	/// Something that the SaveManager saves under SaveId.
	/// </summary>
	public interface ISaveable {

		string SaveId { get; }

		Dictionary<string, object> Save ();
	}
}

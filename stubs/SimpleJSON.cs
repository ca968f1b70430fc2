// Stand-in for SimpleJSON (no registry serves it): JSONNode as the game reads its save, a thin
// wrapper over System.Text.Json, which does the parsing.
namespace SimpleJSON {
	using System.Text.Json;

	public class JSONNode {
		private readonly JsonElement element;

		private JSONNode (JsonElement element) {
			this.element = element;
		}

		public static JSONNode Parse (string json) {
			return new JSONNode (JsonDocument.Parse (json).RootElement);
		}

		/// <summary>
		/// The value under key, or null when there is none.
		/// </summary>
		public JSONNode this[string key] {
			get {
				JsonElement value;
				return this.element.TryGetProperty (key, out value) ? new JSONNode (value) : null;
			}
		}

		public int AsInt {
			get { return this.element.GetInt32 (); }
		}

		public static implicit operator int (JSONNode node) {
			return node.AsInt;
		}
	}
}

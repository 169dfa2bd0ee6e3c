/*
 * Pairs a setting key name with its ConfigOrigin as a value type, with matching equality and
 * hashing so the pair can serve as a lookup key.
 */
using System.Xml.Serialization;

internal struct ConfigKey {
	private string key;
	private ConfigOrigin ceConfig;

	public ConfigKey(string key, ConfigOrigin ceConfig) {
		this.key = key;
		this.ceConfig = ceConfig;
	}

	public override string ToString() {
		System.Text.StringBuilder builder = new System.Text.StringBuilder(@"CSC(", 64);
		builder.Append(key);
		builder.Append(@"),CEC(");

		if (ceConfig == null) {
			builder.Append(@"None");
		}
		else {
			builder.Append(ceConfig.ToString());
		}

		return builder.ToString();
	}

	/// <summary>
	/// Adds both hash codes, a null part adding zero, so equal pairs hash alike.
	/// </summary>
	public override int GetHashCode() {
		int hashCode = 0;

		if (ceConfig != null) {
			hashCode += ceConfig.GetHashCode();
		}
		if (key != null) {
			hashCode += key.GetHashCode();
		}

		return hashCode;
	}

	public override bool Equals(object obj) {
		if (obj == null) {
			return false;
		}

		if (obj.GetType() != typeof(ConfigKey)) {
			return false;
		}

		ConfigKey other = (ConfigKey)obj;

		if (key != other.key) {
			return false;
		}

		return ceConfig == other.ceConfig;
	}

	internal string Name {
		get {
			return key;
		}
		// Changing Name changes the hash code, so a key already stored in a hash table would no
		// longer be found.
		set {
			key = value;
		}
	}

	internal ConfigOrigin Origin {
		get {
			return ceConfig;
		}
	}
}

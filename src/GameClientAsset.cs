/// <summary>
/// Base for profile assets that serialize to comma-separated pairs of a letter prefix and a value,
/// such as "P3,L2". The lookup helpers find a property by its prefix and fall back to a default
/// when it is absent.
/// </summary>
public abstract class GameClientAsset {
    public abstract bool IsOwned();
    public abstract string Serialize();
    public abstract void   DeSerialize(string strSerial, GameClientAsset defaultAsset);


   
    public string StrFindProperty(string propName, string defaultValue, string[] dataPairs) {
        foreach (string pair in dataPairs) {
			// The first pair starting with the prefix wins, so "P" would also match a pair
			// beginning "PX".
			if (pair.StartsWith(propName)) return pair.Substring(propName.Length);
			}
        return defaultValue;
    }

    public int IntFindProperty(string propName, int defaultValue, string[] dataPairs) {
        string res = StrFindProperty(propName, null, dataPairs);
        return (res != null) ? int.Parse(res) : defaultValue;
    }
    public float FloatFindProperty(string propName, float defaultValue, string[] dataPairs) {
        string res = StrFindProperty(propName, null, dataPairs);
        return (res != null) ? float.Parse(res) : defaultValue;
    }

    public bool BoolFindProperty(string propName, bool defaultValue, string[] dataPairs) {
        string res = StrFindProperty(propName, null, dataPairs);
        return (res != null) ? bool.Parse(res) : defaultValue;
    }
}

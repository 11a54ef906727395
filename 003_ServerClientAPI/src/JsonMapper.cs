using System;
using LitJson;

public class JsonMapper {
	/// <summary>
	/// Registers converters that write float and long values as JSON doubles and read JSON doubles
	/// and ints back into float and long. The static constructor runs before any member of this
	/// class is first used, so calls made through these wrappers see the registrations. Calls made
	/// straight to LitJson before then do not. The other methods only forward to
	/// LitJson.JsonMapper.
	/// </summary>
	static JsonMapper() {
		// export floatx
		LitJson.JsonMapper.RegisterExporter<float>((obj, writer) => writer.Write(Convert.ToDouble(obj)));
		// export longx
		LitJson.JsonMapper.RegisterExporter<long>((obj, writer) => writer.Write(Convert.ToDouble(obj)));
		// export longx
		LitJson.JsonMapper.RegisterExporter<long>((obj, writer) => writer.Write(Convert.ToDouble(obj)));
		
		// import floatx
		LitJson.JsonMapper.RegisterImporter<double, float>(input => Convert.ToSingle(input));
		// import longx
		LitJson.JsonMapper.RegisterImporter<int, long>(input => Convert.ToInt64(input));
	}
	
	public static T ToObject<T>(string json) {
		return LitJson.JsonMapper.ToObject<T>(json);
	}
	
	public static string ToJson(object obj) {
		return LitJson.JsonMapper.ToJson(obj);
	}
	
	public static JsonData ToObject(string json) { return LitJson.JsonMapper.ToObject(json); }
	public static void RegisterExporter<T>(ExporterFunc<T> exporter) { LitJson.JsonMapper.RegisterExporter(exporter); }
	public static void RegisterImporter<TJson, TValue>(ImporterFunc<TJson, TValue> importer) { LitJson.JsonMapper.RegisterImporter(importer); }
}

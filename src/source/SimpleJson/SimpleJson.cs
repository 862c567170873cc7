/*
 * Declares a pluggable strategy for turning non-primitive objects into JSON values and converting
 * values back to a type, plus getter and setter delegate types.
 */
using System;

namespace SimpleJson
{
	public interface IJsonSerializerStrategy
	{
		bool SerializeNonPrimitiveObject(object input, out object output);
		object DeserializeObject(object value, Type type);
	}
}

namespace SimpleJson.Reflection
{
	public delegate object GetHandler(object source);

	public delegate void SetHandler(object source, object value);
}

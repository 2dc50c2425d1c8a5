/*
 * Exception raised when data can't be turned into UI data, such as a null product group or recipe.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class InvalidDataSourceException : Exception
{
	public InvalidDataSourceException() { }
	
	public InvalidDataSourceException(string message) : base(message) { }
	
	public InvalidDataSourceException(string message, Exception innerException) : base(message, innerException) { }
	
	/// <summary>
	/// Deserialization constructor that goes with the [Serializable] attribute.
	/// </summary>
	public InvalidDataSourceException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }
}

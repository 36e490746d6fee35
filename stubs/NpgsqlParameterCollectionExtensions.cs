// Stand-in for the NpgsqlParameterCollection.Add(string, object) overload that older Npgsql
// releases had and that no Npgsql served here still carries; it hands on to AddWithValue.
namespace Npgsql
{
	internal static class NpgsqlParameterCollectionExtensions
	{
		/// <summary>
		/// Adds a parameter of this name and value to the collection.
		/// </summary>
		public static NpgsqlParameter Add(this NpgsqlParameterCollection parameters, string parameterName, object value)
		{
			return parameters.AddWithValue(parameterName, value);
		}
	}
}

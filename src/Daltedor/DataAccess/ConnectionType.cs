namespace Daltedor.DataAccess
{
	/// <summary>
	/// The provider a data source is reached through.
	/// </summary>
	public enum ConnectionType
	{
		OleDb,
		SqlClient,
		OracleClient
	}
}

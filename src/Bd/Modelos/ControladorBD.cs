/*
 * Database controller kinds, with fixed values from 0 to 7.
 */
namespace Dalrazo.Bd.Modelos
{
	public enum ControladorBD
	{
		InMemory = 0,
		Dalrazo = 1,
		Sqlite = 2,
		Oracle = 3,
		PostgreSql = 4,
		SqlServer = 5,
		MySql = 6,
		MariaDb = 7
	}
}

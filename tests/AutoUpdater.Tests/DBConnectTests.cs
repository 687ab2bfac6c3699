/*
 * Checks how DBConnect.getConnection builds its connection from servername.txt beside the assembly
 * holding AppConfig: the first line becomes Data Source, an empty file leaves .\\sqlexpress, and a
 * missing file makes the call throw. Each test rewrites or deletes that file before it calls.
 */
using System;
using System.IO;
using Xunit;

namespace AutoUpdater.Tests
{
	// One class, so these tests that share servername.txt never run in parallel.
	public class DBConnectTests
	{
		static readonly string ServerFile = Path.Combine(Path.GetDirectoryName(typeof(AppConfig).Assembly.Location), "servername.txt");

		[Fact]
		public void GetConnection_UsesFirstLineOfServerFile_AndGivesANewClosedConnectionEachCall()
		{
			// The second line is there to show that only the first one is read.
			File.WriteAllLines(ServerFile, new[] { "db-host\\inst", "other-host" });
			var connection = DBConnect.getConnection();
			Assert.Equal("Data Source=db-host\\inst; Initial Catalog=Insurance;Integrated Security=SSPI;", connection.ConnectionString);
			Assert.Equal(System.Data.ConnectionState.Closed, connection.State);
			Assert.NotSame(connection, DBConnect.getConnection());
		}

		[Fact]
		public void GetConnection_EmptyServerFile_KeepsSqlExpress()
		{
			File.WriteAllText(ServerFile, "");
			Assert.Equal(".\\sqlexpress", DBConnect.getConnection().DataSource);
		}

		[Fact]
		public void GetConnection_NoServerFile_Throws()
		{
			File.Delete(ServerFile);
			Assert.ThrowsAny<Exception>(() => DBConnect.getConnection());
		}
	}
}

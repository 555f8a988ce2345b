using System.Net;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// Program.Main runs its start-up steps on an empty database and the server answers HTTP.
    /// </summary>
    [Collection("server")]
    public class StartTests
    {
        private readonly ServerFixture server;

        public StartTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task StartOnEmptyDatabaseCreatesWhatTheCodeAssumesAndServes()
        {
            var response = await server.Client.GetAsync("/");

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/index.html", response.Headers.Location.OriginalString);
            using (var connection = new MySqlConnection(server.ConnectionString))
            {
                await connection.OpenAsync();
                var command = new MySqlCommand("select count(*) from UserModel where Account = @account", connection);
                command.Parameters.AddWithValue("@account", ServerFixture.AdminAccount);
                Assert.Equal(1L, (long)await command.ExecuteScalarAsync());
                command = new MySqlCommand("select count(*) from DmsFolder where FolderId in (1, 2, 7)", connection);
                Assert.Equal(3L, (long)await command.ExecuteScalarAsync());
                command = new MySqlCommand("select count(*) from Region", connection);
                Assert.Equal(1L, (long)await command.ExecuteScalarAsync());
            }
        }
    }
}

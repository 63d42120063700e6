/*
 * Tests UserRepository and MakeRepository on a temp database. The current user starts absent, is
 * created, filled in, saved and read back, and after removal a newly created user has no token. A
 * make saved with two models is listed with both.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using selmelia.Data.Entities;
using selmelia.Data.Services;
using Xunit;

namespace selmelia.Tests.Data
{
    public class UserAndMakeTests
    {
        [Fact]
        public async Task CurrentUser_IsCreatedWrittenAndReadBack()
        {
            using var db = await TestDatabase.CreateAsync();
            var users = new UserRepository(db.Locator);

            using (var scope = db.ScopeFactory.Create())
            {
                Assert.Null(await users.GetUserAsync());
                // The created user is tracked by the scope's context, so setting its fields and
                // saving the scope stores them.
                var user = await users.GetOrCreateUserAsync();
                user.Email = "rider@example.org";
                user.ApiToken = "token";
                await scope.SaveChangesAsync();
            }

            using (db.ScopeFactory.CreateReadOnly())
            {
                var user = await users.GetUserAsync();
                Assert.Equal("rider@example.org", user.Email);
                Assert.Equal("token", user.ApiToken);
            }

            // after a logout removed the user, the next one carries nothing of the old one
            using (var scope = db.ScopeFactory.Create())
            {
                await users.RemoveUserAsync();
                await scope.SaveChangesAsync();
            }
            using (db.ScopeFactory.Create())
                Assert.Null((await users.GetOrCreateUserAsync()).ApiToken);
        }

        [Fact]
        public async Task Makes_AreAddedAndListedWithTheirModels()
        {
            using var db = await TestDatabase.CreateAsync();
            var makes = new MakeRepository(db.Locator);

            using (var scope = db.ScopeFactory.Create())
            {
                // The models are saved through the make's collection, with no call of their own.
                await makes.AddAsync(new Make { Name = "VW", Models = new List<Model> { new Model { Name = "T1" }, new Model { Name = "Golf" } } });
                await scope.SaveChangesAsync();
            }

            using (db.ScopeFactory.CreateReadOnly())
            {
                var make = Assert.Single(await makes.ListAsync());
                Assert.Equal("VW", make.Name);
                // Names are sorted before comparing, as the database does not fix the order of the
                // models.
                Assert.Equal(new[] { "Golf", "T1" }, make.Models.Select(m => m.Name).OrderBy(n => n));
            }
        }
    }
}

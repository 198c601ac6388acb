using Xunit;

namespace GatewayProxy.Tests
{
    [Collection("gateway")]
    public class UserJobsTests
    {
        private readonly GatewayFixture f;
        public UserJobsTests(GatewayFixture fixture) { f = fixture; }

        [Fact]
        public void AccountJobs()
        {
            var c = f.Control;
            Assert.True(c.RegisterUser("amy", "pw1", "{\"email\":\"amy@x.org\"}").Item1);
            // Registering amy a second time fails, and the second element holds the server's code
            // for that.
            Assert.Equal("128", c.RegisterUser("amy", "pw1", "{}").Item2);
            Assert.True(c.CheckUserExist("amy").Item1);
            Assert.False(c.CheckUserExist("bob").Item1);
            Assert.True(c.CheckEMailExist("amy@x.org").Item1);
            Assert.False(c.CheckEMailExist("bob@x.org").Item1);

            Assert.True(c.Login("amy", "pw1").Item1);
            Assert.Equal("131", c.Login("amy", "wrong").Item2);
            Assert.True(c.UpdateUserProfile("amy", "{\"email\":\"amy@x.org\",\"name\":\"Amy\"}").Item1);
            Assert.Contains("Amy", c.GetUserProfile("amy").Item1);
            Assert.Equal("130", c.GetUserProfile("bob").Item2);

            Assert.True(c.ChangeUserPassword("amy", "pw1", "pw2").Item1);
            // After the change, pw1 no longer matches, so a second change starting from pw1 fails.
            Assert.False(c.ChangeUserPassword("amy", "pw1", "pw3").Item1);
            Assert.True(c.Login("amy", "pw2").Item1);
            var reset = c.ResetUserProfile("amy", "amy@x.org");
            Assert.True(reset.Item1);
            // The reset's second element is the new password, and it must log in.
            Assert.True(c.Login("amy", reset.Item2).Item1);
        }
    }
}

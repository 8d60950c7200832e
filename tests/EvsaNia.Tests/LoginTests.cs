using EvsaNia.domain;
using EvsaNia.user;
using Xunit;

namespace EvsaNia.Tests
{
    [Collection("backend")]
    public class LoginTests
    {
        [Fact]
        public void LoginStoresDomainTokenProvisionAndCodecs()
        {
            string userId = Backend.LogIn();

            Assert.Equal("7881000001", userId);
            Assert.Equal(userId, UserDAO.getLoginUserId());
            Assert.False(string.IsNullOrEmpty(CylanexConfig.getAccessToken()));
            Assert.StartsWith(Backend.Url, DomainDAO.getDomainBean(userId).restapi);
            Assert.Equal("sip-alice", UserDAO.getProvisionInfo(userId).sip_passwd);
            Assert.Equal(2, UserDAO.getSipCodecList(userId).Count);
        }
    }
}

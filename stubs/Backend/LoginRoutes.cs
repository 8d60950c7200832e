using System.Text.Json.Nodes;

namespace Backend;

/// <summary>The login chain: domain lookup, token, provisioning, codecs, the user's own profile.</summary>
public static class LoginRoutes
{
    public static void Add(RestServer rest, Store store)
    {
        rest.Route("POST", "api/RetreiveUserDomainInfo/", false, r =>
        {
            var account = store.ByIdentifier(r.Form.GetValueOrDefault("identifier"), int.Parse(r.Form.GetValueOrDefault("type", "3")));
            if (account == null)
                return (200, new JsonObject { ["response"] = new JsonObject { ["status"] = "error", ["message"] = "user not found" } });
            // An account may name the server of its domain ("server"); by default it is this one.
            string server = Store.Str(account, "server", store.BaseUrl);
            var domain = new JsonObject
            {
                ["cylanex_id"] = Store.Str(account, "cylanex_id"),
                ["domain_id"] = Store.Str(account, "domain_id", "1"),
                ["org_name"] = Store.Str(account, "org_name"),
                ["name"] = Store.Str(account, "org_name"),
                ["web"] = server,
                ["restapi"] = server + "rest/",
                ["php_restapi"] = server + "php/",
                ["download"] = server + "download/%@/%@",
                ["new_php_restapi"] = server + "newphp/",
                ["uim"] = store.UimBase,
            };
            return (200, new JsonObject { ["response"] = new JsonObject { ["status"] = "ok", ["domains"] = new JsonArray(domain) } });
        });

        rest.Route("POST", "rest/oauth/token/pbx/", false, r =>
        {
            var account = store.ByAnyIdentifier(r.Form.GetValueOrDefault("username"));
            if (account == null || Store.Str(account, "password") != r.Form.GetValueOrDefault("password"))
                return (401, new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "wrong user name or password" });
            string id = Store.Str(account, "cylanex_id");
            return (200, new JsonObject
            {
                ["access_token"] = store.Issue(id),
                ["refresh_token"] = store.Issue(id),
                ["token_type"] = "Bearer",
                ["expires_in"] = 3600,
            });
        });

        rest.Route("GET", "rest/provisioning/pbx/", true, r =>
        {
            var account = store.ById(r.User);
            string id = Store.Str(account, "cylanex_id");
            return (200, new JsonObject
            {
                ["sip_passwd"] = Store.Str(account, "sip_passwd"),
                ["phone"] = id,
                ["sip_realm"] = Store.Str(account, "sip_realm", "127.0.0.1"),
                ["sip_authid"] = id,
                ["username"] = Store.Str(account, "username"),
                ["sip_proxies"] = account["sip_proxies"]?.DeepClone() ?? new JsonArray(),
            });
        });

        rest.Route("GET", @"php/GetMobileCodec/(\w+)/0", true, r =>
        {
            var account = store.ById(r.Path.Groups[1].Value);
            if (account == null)
                return (200, new JsonObject { ["response"] = new JsonObject { ["status"] = "error" } });
            return (200, new JsonObject { ["response"] = new JsonObject
            {
                ["status"] = "ok",
                ["codecs"] = account["codecs"]?.DeepClone() ?? new JsonArray(),
            } });
        });

        rest.Route("GET", @"php/CylanexUserInfo/(\w+)/0", true, r =>
        {
            var a = store.ById(r.Path.Groups[1].Value);
            if (a == null)
                return (200, new JsonObject { ["response"] = new JsonObject { ["status"] = "error" } });
            string id = Store.Str(a, "cylanex_id");
            var user = new JsonObject
            {
                ["firstname"] = Store.Str(a, "firstname"),
                ["lastname"] = Store.Str(a, "lastname"),
                ["displayname"] = Store.Str(a, "displayname"),
                ["org_id"] = Store.Str(a, "org_id", "1"),
                ["userid"] = id,
                ["group_id"] = store.GroupId(a),
                ["is_cc_agent"] = Store.Str(a, "is_cc_agent", "0"),
                ["headimage"] = Store.Str(a, "headimage"),
                ["acfp_flag"] = Store.Str(a, "acfp_flag", "0"),
                ["acfp_phone"] = Store.Str(a, "acfp_phone"),
                ["meet_flag"] = Store.Str(a, "meet_flag", "1"),
                ["audio_support_p2p"] = Store.Str(a, "audio_support_p2p", "0"),
                ["id"] = store.ContactId(a),
                ["bomb_screen_baseurl"] = Store.Str(a, "bomb_screen_baseurl"),
                ["is_crm_project_member"] = Store.Str(a, "is_crm_project_member", "0"),
                ["contactinfo"] = new JsonObject
                {
                    ["Email"] = new JsonArray(new JsonObject { ["emailLabel"] = "email", ["emailAddress"] = Store.Str(a, "email") }),
                    ["Phone"] = new JsonArray(
                        new JsonObject { ["phoneLabel"] = "easiiophone", ["phoneNumber"] = id },
                        new JsonObject { ["phoneLabel"] = "ext", ["phoneNumber"] = Store.Str(a, "ext") },
                        new JsonObject { ["phoneLabel"] = "mobile", ["phoneNumber"] = Store.Str(a, "phone") }),
                },
                ["org_digitmap"] = a["org_digitmap"]?.DeepClone() ?? new JsonObject(),
            };
            return (200, new JsonObject { ["response"] = new JsonObject { ["status"] = "ok", ["user"] = user } });
        });

        // Developer-key (LDAP) login: the key names an organisation; its LDAP users get accounts on first use.
        rest.Route("POST", "rest/app/basic/domain/getDomainInfoWithDeveloperKey", false, r =>
        {
            if (store.Developer(r.Form.GetValueOrDefault("developer_key")) is not JsonObject dev)
                return (200, new JsonObject { ["status"] = "error", ["message"] = "unknown developer key" });
            return (200, new JsonObject { ["status"] = "ok", ["domains"] = new JsonObject
            {
                ["domain_id"] = Store.Str(dev, "domain_id", "1"),
                ["name"] = Store.Str(dev, "org_name"),
                ["web"] = store.BaseUrl,
                ["restapi"] = store.BaseUrl + "rest/",
                ["php_restapi"] = store.BaseUrl + "php/",
                ["download"] = store.BaseUrl + "download/%@/%@",
                ["new_php_restapi"] = store.BaseUrl + "newphp/",
            } });
        });

        rest.Route("POST", "newphp/rest/app/basic/ldap/createUserByDeveloperKey", false, r =>
        {
            var dev = store.Developer(r.Form.GetValueOrDefault("developer_key"));
            string user = r.Form.GetValueOrDefault("username"), password = r.Form.GetValueOrDefault("password");
            if (dev == null || string.IsNullOrEmpty(user)) return (200, new JsonObject { ["status"] = "error", ["message"] = "bad request" });
            var account = store.Accounts.FirstOrDefault(a => Store.Str(a, "ldap_user") == user);
            if (account != null)
                return (200, new JsonObject { ["status"] = Store.Str(account, "ldap_password") == password ? "ok" : "error" });
            store.Create(new JsonObject
            {
                ["username"] = user, ["firstname"] = user, ["ldap_user"] = user, ["ldap_password"] = password,
                ["org_id"] = Store.Str(dev, "org_id"), ["org_name"] = Store.Str(dev, "org_name"),
            });
            return (200, new JsonObject { ["status"] = "ok" });
        });

        rest.Route("POST", "php/GetUserInfoByDeveloperInfo", false, r =>
        {
            var account = store.Developer(r.Form.GetValueOrDefault("developer_key")) == null ? null
                : store.Accounts.FirstOrDefault(a => Store.Str(a, "ldap_user") == r.Form.GetValueOrDefault("username"));
            if (account == null || Store.Str(account, "ldap_password") != r.Form.GetValueOrDefault("token"))
                return (200, new JsonObject { ["status"] = "error", ["message"] = "wrong user name or password" });
            return (200, new JsonObject { ["status"] = "ok", ["userInfo"] = new JsonObject
            {
                ["cylanex_id"] = Store.Str(account, "cylanex_id"),
                ["password"] = Store.Str(account, "password"),
                ["userType"] = "ldap",
            } });
        });
    }
}

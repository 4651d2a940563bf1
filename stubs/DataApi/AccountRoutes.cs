// Stand-in for the separate data API service, kept in memory: users of the reserved area
// (api/Account), the login and the bearer tokens it issues.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Models;

namespace DataApi;

/// <summary>Bearer tokens issued by the login, with the user each belongs to.</summary>
public sealed class Sessions
{
    readonly ConcurrentDictionary<string, string> tokens = new();

    public string Open(string userName)
    {
        var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        tokens[token] = userName;
        return token;
    }

    public bool IsValid(string? token) => token is not null && tokens.ContainsKey(token);

    public void CloseAll(string userName)
    {
        foreach (var pair in tokens.Where(p => Api.Is(p.Value, userName))) tokens.TryRemove(pair.Key, out _);
    }
}

public static class AccountRoutes
{
    /// <summary>Passwords are stored as salt.PBKDF2-SHA256 hash; answers never carry them.</summary>
    static string Hash(string password)
    {
        var salt = RandomNumberGenerator.GetBytes(16);
        return $"{Convert.ToBase64String(salt)}.{Convert.ToBase64String(Pbkdf2(password, salt))}";
    }

    static bool Verify(string password, string stored)
    {
        var parts = stored.Split('.');
        return parts.Length == 2 && CryptographicOperations.FixedTimeEquals(
            Pbkdf2(password, Convert.FromBase64String(parts[0])), Convert.FromBase64String(parts[1]));
    }

    static byte[] Pbkdf2(string password, byte[] salt) =>
        Rfc2898DeriveBytes.Pbkdf2(password, salt, 100_000, HashAlgorithmName.SHA256, 32);

    public static void MapAccount(this WebApplication app, Store store, Sessions sessions)
    {
        var users = store.Define<User>(u => [u.UserName], u => { u.Password = ""; u.Token = null; });
        var admin = app.Configuration.GetSection("Admin");

        app.MapTable(users, "api/Account", "{userName}", Crud.List | Crud.Get | Crud.Delete,
            afterDelete: u => sessions.CloseAll(u.UserName));

        app.MapPost("api/Account/Post", (User user) =>
        {
            if (string.IsNullOrEmpty(user.Password)) return Results.BadRequest("La password non deve essere vuota");
            user.Password = Hash(user.Password);
            user.Token = null;
            return Api.Add(users, user, "api/Account");
        });

        // An empty password in the body keeps the stored one.
        app.MapPut("api/Account/{userName}", (string userName, User user) =>
        {
            lock (store.Gate)
            {
                user.Password = string.IsNullOrEmpty(user.Password) ? users.Find(userName)?.Password ?? "" : Hash(user.Password);
                user.Token = null;
                return Api.Update(users, user, [userName]);
            }
        });

        // Body: a User with UserName and Password. 200: the stored user (password blanked) with a
        // new Token; 401 with a plain-text message for unknown user, wrong password, expired user.
        app.MapPost("api/Account/Login", (User login) =>
        {
            User? user;
            lock (store.Gate)
            {
                if (users.Rows.Count == 0)
                    users.Add(new User
                    {
                        UserName = admin["UserName"] ?? "admin",
                        Password = Hash(admin["Password"] ?? "admin"),
                        Denominazione = admin["Denominazione"] ?? "Amministratore",
                        Codice = admin["Codice"] ?? "0",
                        // The pages' office role: "U" sees every agent's records, "A" (agent) only its own.
                        Role = "U",
                        DataScadenzaValidita = DateTime.MaxValue.Date
                    });
                user = users.Find(login.UserName ?? "");
            }
            if (user is null || !Verify(login.Password ?? "", user.Password))
                return Results.Text("Nome utente o password errati", statusCode: StatusCodes.Status401Unauthorized);
            if (user.DataScadenzaValidita != default && user.DataScadenzaValidita.Date < DateTime.Today)
                return Results.Text($"Utente scaduto il {user.DataScadenzaValidita:dd/MM/yyyy}", statusCode: StatusCodes.Status401Unauthorized);
            var answer = users.Out(user);
            answer.Token = sessions.Open(user.UserName);
            return Results.Ok(answer);
        });
    }
}

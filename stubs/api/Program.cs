// Stand-in for the server that the app calls: a plain sign-in service over the accounts in
// accounts.json, and the real check of a card's signed result. Tokens are held in memory.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.Create(args);
var accounts = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "accounts.json")));
// token -> the corporate account it signed in, or null for any other sign-in
var sessions = new ConcurrentDictionary<string, JsonNode>();

IResult Refuse(string message, int statusCode) =>
    Results.Json(new { success = false, statusCode, message }, statusCode: statusCode);

string NewToken(JsonNode corporate)
{
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    sessions[token] = corporate;
    return token;
}

bool TryGetSession(HttpRequest request, out JsonNode corporate)
{
    corporate = null;
    var header = request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ") && sessions.TryGetValue(header["Bearer ".Length..], out corporate);
}

JsonNode FindAccount(string kind, Credentials body) => accounts[kind].AsArray().FirstOrDefault(a =>
    (string)a["user"]["username"] == body.username && (string)a["password"] == body.password);

app.MapPost("/v1/login", (Credentials body) =>
{
    var personal = FindAccount("personal", body);
    if (personal != null)
        return Results.Json(new
        {
            success = true, token = NewToken(null), user = personal["user"], personal_account = personal["personal_account"]
        });

    var corporate = FindAccount("corporate", body);
    if (corporate != null)
        return Results.Json(new
        {
            success = true, token = NewToken(corporate), user = corporate["user"], corporate_acct = corporate["corporate_acct"]
        });

    return Refuse("ユーザー名またはパスワードが正しくありません。", 401);
});

app.MapPost("/v1/login/personal", (HttpRequest request, Credentials body) =>
{
    if (!TryGetSession(request, out var corporate) || corporate == null)
        return Refuse("法人アカウントでログインしてください。", 401);

    var member = corporate["members"].AsArray().FirstOrDefault(m =>
        (string)m["username"] == body.username && (string)m["password"] == body.password);
    if (member == null)
        return Refuse("ユーザー名またはパスワードが正しくありません。", 401);

    return Results.Json(new { success = true, token = NewToken(null), personal_account = member["personal_account"] });
});

app.MapPost("/v1/login/reference", (ReferenceLogin body) =>
{
    if (!accounts["references"].AsArray().Any(r => (string)r == body.reference))
        return Refuse("参照番号が正しくありません。", 401);

    return Results.Json(new { success = true, token = NewToken(null), reference = body.reference });
});

app.MapPost("/v1/card/verify", (HttpRequest request, SignedResult body) =>
{
    if (!TryGetSession(request, out _))
        return Refuse("認証されていません。", 401);

    try
    {
        using var certificate = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(body.signingCert));
        var now = DateTime.Now;
        if (now < certificate.NotBefore || now > certificate.NotAfter)
            return Refuse("証明書の有効期限外です。", 400);

        using var key = certificate.GetRSAPublicKey();
        if (key == null || !key.VerifyHash(Convert.FromBase64String(body.expectedHash), Convert.FromBase64String(body.signature),
                HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
            return Refuse("署名を検証できません。", 400);

        return Results.Json(new
        {
            success = true, statusCode = 200, data = new { data = certificate.Subject, eta = certificate.NotAfter }
        });
    }
    catch (Exception e) when (e is FormatException or CryptographicException or ArgumentNullException)
    {
        return Refuse("署名結果を読み取れません。", 400);
    }
});

app.Run("http://127.0.0.1:5000");

record Credentials(string username, string password);

record ReferenceLogin(string reference);

record SignedResult(string expectedHash, string hashAlgOid, string signature, string signingCert);

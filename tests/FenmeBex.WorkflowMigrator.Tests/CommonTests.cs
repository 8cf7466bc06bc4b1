/*
 * Tests for sign-in, client contexts, document upload and download, context cloning and the log
 * file, each run against sites that a disposable StandIn serves at addresses built by its Url
 * method. Sign-in goes through SharePointClientAuthenticator in a fixed order (Login, then
 * TestConnection, then CreateClientContext), while other tests build ClientContextEx directly. The
 * log test works in a fresh temporary folder and deletes it at the end.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using FenmeBex.WorkflowMigrator.Common;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using Xunit;

namespace FenmeBex.WorkflowMigrator.Tests
{
    public class CommonTests
    {
        [Fact]
        public void RightPasswordConnectsAndSetsServerVersion()
        {
            using (StandIn standIn = new StandIn())
            {
                SharePointClientAuthenticator caa = new SharePointClientAuthenticator(standIn.Url("sites/secure"));
                // Login only stores the credential; the server is first contacted by
                // TestConnection, which throws when sign-in is refused.
                caa.Login(new NetworkCredential("jdoe", "Pass@word1"));
                caa.TestConnection(null);
                using (ClientContextEx ctx = caa.CreateClientContext())
                {
                    ctx.Load(ctx.Web);
                    ctx.Load(ctx.Web.CurrentUser);
                    // ServerVersion and the loaded web and user values are only filled in once
                    // ExecuteQuery has run the queued loads.
                    ctx.ExecuteQuery();
                    Assert.Equal(new Version(14, 0, 0, 4762), ctx.ServerVersion);
                    Assert.Equal(@"CONTOSO\jdoe", ctx.Web.CurrentUser.LoginName);
                }

                // Without a password the current Windows user signs in, which an open site takes.
                caa = new SharePointClientAuthenticator(standIn.Url("sites/target"));
                caa.Login();
                caa.TestConnection(null);
                using (ClientContextEx ctx = caa.CreateClientContext())
                {
                    ctx.Load(ctx.Web);
                    ctx.ExecuteQuery();
                    Assert.Equal("Target Site", ctx.Web.Title);
                }
            }
        }

        [Fact]
        public void RefusedSignInTellsWhetherTheSiteWantsABrowserSignIn()
        {
            using (StandIn standIn = new StandIn())
            {
                SharePointClientAuthenticator wrong = new SharePointClientAuthenticator(standIn.Url("sites/secure"));
                wrong.Login(new NetworkCredential("jdoe", "wrong"));
                // A wrong password on a site that accepts passwords is refused with
                // IsCookiesRequired false, so a caller knows that retrying with other credentials
                // may work.
                Assert.False(Assert.Throws<ClientContextUnauthorizedException>(() => wrong.TestConnection(null)).IsCookiesRequired);

                SharePointClientAuthenticator claims = new SharePointClientAuthenticator(standIn.Url("sites/claims"));
                claims.Login(new NetworkCredential("alice", "Alice@1"));
                // Valid credentials are still refused on the claims site, and IsCookiesRequired
                // turns true to signal that a browser sign-in is needed instead.
                Assert.True(Assert.Throws<ClientContextUnauthorizedException>(() => claims.TestConnection(null)).IsCookiesRequired);
            }
        }

        [Fact]
        public void AuthorDllPutDocumentThenGetDocumentGivesTheSameBytesAndErrorsSurface()
        {
            using (StandIn standIn = new StandIn())
            using (ClientContextEx ctx = new ClientContextEx(standIn.Url("sites/target")))
            {
                ctx.Load(ctx.Web);
                ctx.Load(ctx.Web.CurrentUser);
                ctx.ExecuteQuery();
                // UTF-8 turns é and ÿ into two bytes each, and the payload also holds a newline
                // and a NUL, so any text rewriting during the round trip would make the byte
                // comparison fail.
                byte[] data = Encoding.UTF8.GetBytes("<SequentialWorkflowActivity x:Name=\"Copy\">\u00e9</SequentialWorkflowActivity>\n\0\u00ff");

                // The folder is created from a site-relative path first, while PutDocument and
                // GetDocument take server-relative paths under it.
                AuthorDll.CreateUrlDirectory(ctx, "Workflows/Copy");
                AuthorDll.PutDocument(ctx, "/sites/target/Workflows/Copy/Copy.xoml", new MemoryStream(data));
                using (Stream stream = AuthorDll.GetDocument(ctx, "/sites/target/Workflows/Copy/Copy.xoml"))
                using (MemoryStream copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    Assert.Equal(data, copy.ToArray());
                }

                // xUnit's Assert.Throws matches the exact type, so the missing file must surface
                // as a plain Exception, not a subclass.
                Exception ex = Assert.Throws<Exception>(() => AuthorDll.GetDocument(ctx, "/sites/target/Workflows/Copy/Missing.xoml"));
                Assert.StartsWith("There is no file", ex.Message);
                Assert.Contains("Missing.xoml", ex.Message);
            }
        }

        [Fact]
        public void CloneKeepsUrlCredentialsAndCookies()
        {
            using (StandIn standIn = new StandIn())
            {
                // The claims-only site lets in only the FedAuth cookie its sign-in form gives.
                CookieCollection cookies = new CookieCollection();
                cookies.Add(new Cookie("FedAuth", Convert.ToBase64String(Encoding.UTF8.GetBytes("alice:Alice@1")), "/", "127.0.0.1"));
                using (ClientContextEx ctx = new ClientContextEx(standIn.Url("sites/claims"), cookies))
                {
                    ctx.Credentials = new NetworkCredential("jdoe", "Pass@word1");
                    using (ClientContextEx clone = (ClientContextEx)ctx.Clone())
                    {
                        Assert.Equal(ctx.Url, clone.Url);
                        // Assert.Same requires the clone to hold the very same credential object,
                        // not an equal copy.
                        Assert.Same(ctx.Credentials, clone.Credentials);
                        // Reading the claims site's title through the clone shows that the cookies
                        // were carried over too.
                        Assert.Equal("Claims Site", clone.Web.Title);
                    }
                }
            }
        }

        [Fact]
        public void LogFileWritesOnlyMessagesAtOrAboveItsLevelToTodaysFile()
        {
            // The "N" format gives 32 hex digits without hyphens, which keeps the folder name
            // unique and free of separators.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            LogFile log = new LogFile(folder, "Wizard.log", LogLevel.Detailed, LogRotation.ByDay);
            // Verbose falls below the Detailed threshold, so this call writes nothing.
            log.Write(LogLevel.Verbose, "hidden {0}", 1);
            log.Write(LogLevel.Detailed, "shown {0}", 2);
            // With no arguments the text is written as it is, so its braces are never read as
            // format placeholders.
            log.Write(LogLevel.Detailed, "{not a format}");

            // ByDay rotation puts an underscore and the date in yyyyMMdd form before the
            // extension, so Wizard.log becomes Wizard_yyyyMMdd.log.
            Assert.Equal(Path.Combine(folder, "Wizard_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), log.LogFilePath);
            string text = File.ReadAllText(log.LogFilePath);
            Assert.DoesNotContain("hidden", text);
            Assert.Contains("shown 2", text);
            Assert.Contains("{not a format}", text);
            Directory.Delete(folder, true);
        }
    }
}

/*
 * Exercises the lobby server and its client over loopback TCP. Inbox collects a client's replies
 * and hands them out one at a time, so each test can send a request and wait for the matching
 * answer. The first two tests start a real Server on a port from ServiceHost.FreePort and drive
 * one or two clients through registration, chat, user and game listing, hosting, joining and
 * synching. The last two stand up a bare TcpListener as the peer, to check that the client's
 * reader thread ends when the connection closes and keeps running when its events are swapped
 * mid-dispatch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Cricket.Main.Server;
using GameEngine.Database;
using Xunit;

namespace Cricket.Tests
{
    public class LobbyServerTests
    {
        // The server messages a client received, taken in arrival order by command.
        class Inbox
        {
            /// <summary>
            /// This list is both the store and the lock: handlers add to it on the client's reader
            /// thread while Next reads it on the test thread.
            /// </summary>
            readonly List<string> messages = new List<string>();

            public Inbox(Client client)
            {
                // A command missing from this list is never stored, so a Next call for it would
                // only time out.
                foreach (string command in new[] { "success", "error", "chat", "users", "games", "join", "synch", "synch-update", "info" })
                    client.RegisterEvent("<command>" + command + "</command>", (m, c) => { lock (messages) { messages.Add(m); Monitor.PulseAll(messages); } });
            }

            /// <summary>
            /// Returns the oldest stored message carrying this command and removes it, so two
            /// replies of one kind are consumed in order, one per call.
            /// </summary>
            public string Next(string command)
            {
                lock (messages)
                {
                    DateTime end = DateTime.Now.AddSeconds(10);
                    while (true)
                    {
                        string found = messages.Find(m => m.Contains("<command>" + command + "</command>"));
                        if (found != null) { messages.Remove(found); return found; }
                        // Fails the test once 10 seconds pass without a match.
                        Assert.True(DateTime.Now < end, "no '" + command + "' message");
                        // The wait releases the lock so a handler can add and pulse; the 200 ms
                        // cap makes the deadline check run even when no pulse comes.
                        Monitor.Wait(messages, 200);
                    }
                }
            }
        }

        [Fact]
        public async Task TwoClientsRegisterChatListHostJoinAndUpdateThroughTheLobbyServer()
        {
            // As LobbyServer.exe starts: in the folder of the exe and the game's data, with a fresh server.db.
            // The folder stays current, so that the log the client and server threads write lands there.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Directory.CreateDirectory(Cricket.Main.Game.APPFOLDER);
            // With server.db gone, the Server constructor has to create it, which the asserts
            // after it check.
            File.Delete("server.db");
            int port = ServiceHost.FreePort();

            var server = new Server();
            try
            {
                Assert.True(File.Exists("server.db"));
                Assert.True(DatabaseManager.Instance.DoesTableExist("main", "users"));
                server.Start(IPAddress.Loopback, port);

                var ann = new Client("ann");
                var bob = new Client("bob");
                // The inboxes are attached before Start, so replies that arrive right after
                // connecting already have handlers.
                var a = new Inbox(ann);
                var b = new Inbox(bob);
                Assert.True(ann.Start(IPAddress.Loopback, port));
                Assert.True(bob.Start(IPAddress.Loopback, port));

                // Registering also logs in; ann logs out and back in, once with a wrong password.
                ann.Register("ann", "pw1");
                Assert.Contains("User successfully registered", a.Next("success"));
                bob.Register("bob", "pw2");
                Assert.Contains("User successfully registered", b.Next("success"));
                bob.Register("bob", "other");
                Assert.Contains("User already exists", b.Next("error"));
                ann.Logout("ann");
                Assert.Contains("User successfully logged out", a.Next("success"));
                // The logout pushes a fresh user list to bob without his asking, and ann is absent
                // from it.
                Assert.DoesNotContain("<user>ann", b.Next("users"));
                ann.Login("ann", "wrong");
                Assert.Contains("User/password mismatch", a.Next("error"));
                ann.Login("ann", "pw1");
                Assert.Contains("User logged in!", a.Next("success"));
                Assert.Contains("<user>ann (900)</user>", a.Next("users"));
                Assert.Contains("<user>ann (900)</user>", b.Next("users"));

                ann.ChatBroadcast("hello all");
                Assert.Contains("<text>hello all</text><user>ann</user>", a.Next("chat"));
                Assert.Contains("<text>hello all</text><user>ann</user>", b.Next("chat"));
                // The directed chat takes the name after its one-character prefix, as typed "@bob".
                ann.ChatDirected("hi bob", "@bob");
                Assert.Contains("<text>hi bob</text><user>ann</user>", b.Next("chat"));
                bob.ChatDirected("hi", "@nobody");
                Assert.Contains("User is not logged in", b.Next("error"));

                bob.ListUsers();
                string users = b.Next("users");
                Assert.Contains("<user>ann (900)</user>", users);
                Assert.Contains("<user>bob (900)</user>", users);

                // ann hosts a game: its state goes up as text, bob sees it listed, joins and synchs it.
                // (Without the game's data loaded the server cannot read the match type, so the list shows none.)
                string game = "0\r\n0.5\r\nmatch state\r\n";
                ann.UpdateGame("ann", game);
                Assert.Contains("<info>ack</info>", a.Next("info"));
                bob.ListGames();
                Assert.Contains("<game>ann []</game>", b.Next("games"));
                bob.JoinGame("ann");
                Assert.Contains("Successfully joined game", b.Next("success"));
                Assert.Contains("<user>bob</user>", a.Next("join"));
                bob.SynchGame("ann");
                // The synch reply carries the game compressed under its data tag; decompressed, it
                // must equal what ann uploaded.
                Assert.Equal(game, Client.Decompress(ServerConnectionValue(b.Next("synch"))));
                bob.ListGames();
                // Once bob has joined, the game drops off the list, so a second join is refused.
                Assert.DoesNotContain("<game>", b.Next("games"));
                bob.JoinGame("ann");
                Assert.Contains("Game is no longer available", b.Next("error"));

                // Updates travel apart from the game text, with their own acknowledgement and
                // synch command.
                ann.UpdateUpdates("ann", "over 1, ball 1: four");
                Assert.Contains("<info>ack-update</info>", a.Next("info"));
                bob.SynchUpdates("ann");
                Assert.Equal("over 1, ball 1: four", Client.Decompress(ServerConnectionValue(b.Next("synch-update"))));
                bob.DirectInfo("ready", "ann");
                Assert.Contains("<info>ready</info>", a.Next("info"));

                // ann hosts again, then cancels: the game leaves the list.
                ann.UpdateGame("ann", game);
                Assert.Contains("<info>ack</info>", a.Next("info"));
                bob.ListGames();
                Assert.Contains("<game>ann []</game>", b.Next("games"));
                ann.CancelGame("ann");
                // Cancelling pushes a new games list to bob without a ListGames call, and it lists
                // no game.
                Assert.DoesNotContain("<game>", b.Next("games"));

                // Both clients are stopped at the same time rather than one after the other.
                await Task.WhenAll(Task.Run(() => ann.Stop()), Task.Run(() => bob.Stop()));
            }
            finally
            {
                // The server is stopped even when an assert throws, so a failed run does not leave
                // it listening on the port.
                server.Stop();
            }
        }

        [Fact]
        public void ChatTextWithMarkupCharactersReachesTheOtherClientWhole()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Directory.CreateDirectory(Cricket.Main.Game.APPFOLDER);
            int port = ServiceHost.FreePort();

            var server = new Server();
            try
            {
                server.Start(IPAddress.Loopback, port);
                var cy = new Client("cy");
                var c = new Inbox(cy);
                Assert.True(cy.Start(IPAddress.Loopback, port));
                // The user name carries the port because this test does not delete server.db, so a
                // name from an earlier run would get "User already exists".
                cy.Register("cy" + port, "pw");
                // The registration reply is taken first, so the next Next call sees only the chat.
                c.Next("success");

                // The text keeps its markup characters, as entities, instead of ending at the first '<'.
                cy.ChatBroadcast("1 < 2 & 3 > 2");
                Assert.Contains("<text>1 &lt; 2 &amp; 3 &gt; 2</text>", c.Next("chat"));
                cy.Stop();
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void ClientStopsReadingWhenTheServerClosesTheConnection()
        {
            // Port 0 lets the operating system pick a free port, which is then read back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new Client("ann");
            Assert.True(client.Start(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port));
            // The accepted connection is closed at once, so the client's reader meets the end of
            // the stream.
            listener.AcceptTcpClient().Close();
            listener.Stop();

            // The reader thread is a private field, reached by reflection; Join returns false if
            // it is still alive after 5 seconds.
            Thread reader = (Thread)typeof(Client).GetField("thread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(client);
            Assert.True(reader.Join(5000), "the client still reads a closed connection");
        }

        static string ServerConnectionValue(string message)
        {
            // Takes the payload under the data tag, which Client.Decompress then expands.
            return ServerConnection.ExtractValue(message, "<data>");
        }

        [Fact]
        public void EventsClearedWhileTheReaderDispatchesLeaveTheClientReading()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new Client("ann");
            var inChat = new ManualResetEventSlim(); var release = new ManualResetEventSlim(); var info = new ManualResetEventSlim();
            // This handler signals entry and then blocks, holding the reader inside its dispatch
            // until release is set.
            client.RegisterEvent("<command>chat</command>", (m, c) => { inChat.Set(); release.Wait(); });
            client.RegisterEvent("</server-message>", (m, c) => { });
            Assert.True(client.Start(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port));
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                var writer = new StreamWriter(peer.GetStream()) { AutoFlush = true };
                writer.WriteLine("<server-message><command>chat</command></server-message>");
                Assert.True(inChat.Wait(5000));
                // Another thread swaps the events while the reader is in the chat handler.
                Task swap = Task.Run(() => { client.ClearEvents(); client.RegisterEvent("<command>info</command>", (m, c) => info.Set()); });
                // The pause gives the swap time to run, or to block, while the dispatch is still
                // under way.
                Thread.Sleep(500);
                release.Set();
                // The swap must finish before info is sent, or the new handler might not be
                // registered yet.
                swap.Wait();
                writer.WriteLine("<server-message><command>info</command></server-message>");
                // The info handler firing shows the reader went on reading after the events
                // changed under it.
                Assert.True(info.Wait(5000), "the client stopped reading");
            }
            listener.Stop();
        }
    }
}

/*
 * Runs a line-based TCP lobby for the cricket game: a listener thread accepts clients and gives
 * each a ServerConnection whose own thread reads lines until a message ends in "</message>", then
 * calls the matching Server method under a lock on the Server. Server keeps logged-in users (name
 * to TcpClient), each host's stored game text, its update text and whether the game is still open
 * to join, all keyed by username. Accounts live in the users table of the "main" database
 * connection that the constructor opens. Replies and pushes go out as single "<server-message>"
 * lines, and login, logout, disconnect and cancel re-send the user or game list to every connected
 * client.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameEngine.Database;
using Cricket.Main.GameObject;

namespace Cricket.Main.Server
{
	public class Server
	{
		/// <summary>
		/// Logged-in users by name; the handler-to-name lookups elsewhere scan this dictionary and
		/// take the first key bound to the handler.
		/// </summary>
		private Dictionary<string, TcpClient> connections;
		/// <summary>
		/// Latest game text per hosting username, in the form Client.Decompress returns; CancelGame
		/// is the only place that removes entries.
		/// </summary>
		private Dictionary<string, string> games;
		/// <summary>
		/// Latest update text per username, set by UpdateUpdates and served by SynchUpdates;
		/// nothing here removes entries.
		/// </summary>
		private Dictionary<string, string> updates;
		/// <summary>
		/// True from UpdateGame until JoinGame closes it; ListGames lists only entries that are
		/// true.
		/// </summary>
		private Dictionary<string, bool> gameOpen;

		private Thread listenerThread;
		private TcpListener listener;

		/// <summary>
		/// Read by the listener thread on each poll; once Stop clears it, the loop exits within
		/// about one 50 ms sleep unless an accept is under way.
		/// </summary>
		private Boolean running;

		public Server()
		{
			// The second argument to OpenConnection is true only when server.db does not exist
			// yet, so a new file and an existing file get different calls.
			if (File.Exists("server.db"))
			{
				DatabaseManager.Instance.OpenConnection("main", "server.db", false, true, false);
			}
			else
			{
				DatabaseManager.Instance.OpenConnection("main", "server.db", true, true, false);
			}

			// Creates the accounts table on first run; RegisterUser, LoginUser, LogoutUser and
			// ListUsers all query it by the username column.
			if (!DatabaseManager.Instance.DoesTableExist("main", "users"))
			{
				DatabaseManager.Instance.CreateTable("main", "users", "id",
				                                     new String[] { "username", "password", "score", "wins", "losses", "draws" },
				                                     new String[] { "text", "text", "integer", "integer", "integer", "integer" });
			}

			this.connections = new Dictionary<string, TcpClient>();
			this.games = new Dictionary<string, string>();
			this.gameOpen = new Dictionary<string, bool>();
			this.updates = new Dictionary<string, string>();
		}

		/// <summary>
		/// Call once after construction; the listener must be started here before
		/// ListenForConnections polls Pending on it.
		/// </summary>
		public void Start(IPAddress address, int port)
		{
			this.listener = new TcpListener(address, port);
			this.listener.Start();
			Resources.Logs.LogManager.Instance.AddMessage(0, "Starting server on: " + address.ToString() + ":" + port);
			this.running = true;
			this.listenerThread = new Thread(new ThreadStart(ListenForConnections));
			this.listenerThread.Start();
		}

		/// <summary>
		/// Only clears the flag; the listener is stopped by the listener thread when its loop ends,
		/// and running ServerConnection threads keep going.
		/// </summary>
		public void Stop()
		{
			Resources.Logs.LogManager.Instance.AddMessage(0, "Stopping server!");
			this.running = false;
		}

		/**
		 * Get a client (TcpClient) by username.
		 * 
		 * @param <string> username The username (key) for which to find the associated client (if one exists)
		 */
		public TcpClient GetClientByUsername(String username)
		{
			// This is the same monitor that ServerConnection locks around each dispatched command.
			// The indexer throws KeyNotFoundException when the name is not logged in.
			lock (this)
			{
				return this.connections[username];
			}
		}

		/// <summary>
		/// Doubles each double quote, so ab"c becomes ab""c and stays inside the double-quoted
		/// string literals that the queries below build; null passes through unchanged.
		/// </summary>
		private static String EscapeSql(String value)
		{
			if (value == null)
			{
				return value;
			}

			return value.Replace("\"", "\"\"");
		}

		private void ListenForConnections()
		{
			while (this.running)
			{
				// Poll, so that Stop (running = false) ends the loop instead of a blocking accept.
				if (!this.listener.Pending())
				{
					Thread.Sleep(50);
					continue;
				}

				// Pending was true, so this accept returns without waiting; the ServerConnection
				// starts its own background thread and needs no reference kept here.
				TcpClient handler = this.listener.AcceptTcpClient();
				new ServerConnection(this, handler);
			}

			this.listener.Stop();
		}

		/// <summary>
		/// Sends one line to every logged-in user; a failed write is logged and the loop moves on
		/// to the next user.
		/// </summary>
		public void Broadcast(String message)
		{
			foreach (String username in this.connections.Keys)
			{
				try
				{
					// A fresh writer per send wraps the client's network stream; WriteLine adds
					// the newline the receiver reads by, and Flush pushes it out at once.
					StreamWriter streamOut = new StreamWriter(this.connections[username].GetStream());
					streamOut.WriteLine(message);
					streamOut.Flush();
					streamOut = null;
				}
				catch (Exception e)
				{
					Resources.Logs.LogManager.Instance.AddMessage(2, "Error sending data: " + e.Message);
				}
			}
		}

		/// <summary>
		/// Errors such as a closed socket are logged, not thrown, so callers carry on after a
		/// failed send.
		/// </summary>
		public void Send(TcpClient destination, String message)
		{
			try
			{
				StreamWriter streamOut = new StreamWriter(destination.GetStream());
				streamOut.WriteLine(message);
				streamOut.Flush();
				streamOut = null;
			}
			catch (Exception e)
			{
				Resources.Logs.LogManager.Instance.AddMessage(2, "Error sending data: " + e.Message);
			}
		}

		// Lists HQ users.
		public void ListUsers(TcpClient handler)
		{
			// Example reply for bob (score 900) and ann (950):
			// <server-message><command>users</command><user>bob (900)</user><user>ann
			// (950)</user></server-message>.
			String command = "<server-message><command>users</command>";

			// List all the users.
			foreach (String username in this.connections.Keys)
			{
				// Every logged-in name must have a row in users, since score[0][0] reads the first
				// column of the first row.
				List<System.Collections.Generic.List<object>> score = DatabaseManager.Instance.ExecuteQuery("main", "select score from users where username=\"" + EscapeSql(username) + "\"");
				command = command + "<user>" + username + " (" + score[0][0].ToString() + ")</user>";
			}

			command = command + "</server-message>";
			this.Send(handler, command);
		}

		public void ListGames(TcpClient handler)
		{
			try
			{
				String command = "<server-message><command>games</command>";

				// List all the open games.
				foreach (String username in this.games.Keys)
				{
					// The indexer expects every games key to have a gameOpen entry, which
					// UpdateGame keeps by setting both.
					if (this.gameOpen[username] == true)
					{
						GameInstance.GameMode mode = GameInstance.GameMode.None;
						String type = "";

						// Reading the match needs the game's data loaded, as in the game itself; a server
						// without it still lists the game, with no type.
						try
						{
							GameInstance game = new GameInstance();
							// The stored text is loaded into a throwaway GameInstance only to read
							// Mode; the instance is not kept.
							game.DeserializeGame(this.games[username]);
							mode = game.Mode;
						}
						catch (Exception e)
						{
							Resources.Logs.LogManager.Instance.AddMessage(1, "Cannot read the type of the game of " + username + ": " + e.Message);
						}

						// Modes outside these four, including None after a failed load, leave type
						// empty, giving for example <game>bob []</game>.
						switch (mode)
						{
							case GameInstance.GameMode.OneDay:
								type = "ODI";
								break;
							case GameInstance.GameMode.Slog:
								type = "Slog";
								break;
							case GameInstance.GameMode.T20:
								type = "T20";
								break;
							case GameInstance.GameMode.Test:
								type = "Test";
								break;
						}

						command = command + "<game>" + username + " [" + type + "]</game>";
					}
				}

				command = command + "</server-message>";
				this.Send(handler, command);
			}
			catch (Exception e)
			{
				// Any other failure drops the whole reply, so the client receives no games message
				// at all.
				Resources.Logs.LogManager.Instance.AddMessage(2, "Error listing games: " + e.Message);
				Resources.Logs.LogManager.Instance.AddMessage(2, "Stack trace: " + e.StackTrace);
			}
		}

		public void RegisterUser(TcpClient handler, String username, String password)
		{
			// Check and see if this user already exists.
			List<System.Collections.Generic.List<object>> userList = DatabaseManager.Instance.ExecuteQuery("main", "select * from users where username = \"" + EscapeSql(username) + "\"");

			// A null query result is treated the same as no matching user.
			if (userList != null && userList.Count > 0)
			{
				string command = "<server-message><command>error</command><data>User already exists</data></command></server-message>";
				this.Send(handler, command);
				return;
			}

			// Registering also binds the name to this connection, logging the user in; Add throws
			// ArgumentException if the name is already connected, before the insert runs.
			this.connections.Add(username, handler);
			// New accounts start with score 900 and zero wins, losses and draws, with null given
			// for the id column; the password is stored as received.
			DatabaseManager.Instance.ExecuteCommand("main", "insert into users values(null, \"" + EscapeSql(username) + "\", \"" + EscapeSql(password) + "\", 900, 0, 0, 0)");
			string ackCommand = "<server-message><command>success</command><data>User successfully registered</data></command></server-message>";
			this.Send(handler, ackCommand);
		}

		public void ChatBroadcast(String text, TcpClient handler)
		{
			// Stays empty when the handler is not logged in, so the chat goes out with an empty
			// user tag.
			String username = "";

			foreach (String user in this.connections.Keys)
			{
				if (this.connections[user] == handler)
				{
					username = user;
					break;
				}
			}

			{
				// Goes to every logged-in user, the sender included.
				String message = "<server-message><command>chat</command><text>" + text + "</text><user>" + username + "</user></server-message>";
				this.Broadcast(message);
			}
		}

		/// <summary>
		/// Delivers to one named user; the sender is found by the same reverse scan as in
		/// ChatBroadcast, so a sender who is not logged in shows as empty.
		/// </summary>
		public void ChatDirected(String text, String username, TcpClient handler)
		{
			String message = "";

			if (!this.connections.ContainsKey(username))
			{
				message = "<server-message><command>error</command><data>User is not logged in</data></command></server-message>";
				this.Send(handler, message);
				return;
			}

			String sender = "";

			foreach (String user in this.connections.Keys)
			{
				if (this.connections[user] == handler)
				{
					sender = user;
					break;
				}
			}

			{
				message = "<server-message><command>chat</command><text>" + text + "</text><user>" + sender + "</user></server-message>";
				this.Send(this.connections[username], message);
			}
		}

		/// <summary>
		/// Forwards free text to a named user as an info message; the sender is not named in it.
		/// </summary>
		public void DirectInformation(String text, String username, TcpClient handler)
		{
			String message = "";

			if (!this.connections.ContainsKey(username))
			{
				message = "<server-message><command>info</command><info>User is not logged in</info></command></server-message>";
				this.Send(handler, message);
				return;
			}

			message = "<server-message><command>info</command><info>" + text + "</info></server-message>";
			this.Send(this.connections[username], message);
		}

		/// <summary>
		/// Same shape as DirectInformation but with the wait command; the not-logged-in reply also
		/// uses wait rather than error.
		/// </summary>
		public void Wait(String text, String username, TcpClient handler)
		{
			String message = "";

			if (!this.connections.ContainsKey(username))
			{
				message = "<server-message><command>wait</command><info>User is not logged in</info></command></server-message>";
				this.Send(handler, message);
				return;
			}

			message = "<server-message><command>wait</command><info>" + text + "</info></server-message>";
			this.Send(this.connections[username], message);
		}

		/// <summary>
		/// Called from the connection thread on a disconnect command, at end of stream, or after a
		/// read error.
		/// </summary>
		public void DisconnectUser(TcpClient handler)
		{
			foreach (String user in this.connections.Keys)
			{
				if (this.connections[user] == handler)
				{
					this.connections.Remove(user);
					// The break is required: removing from the dictionary and then letting its
					// foreach continue would throw InvalidOperationException on the next step.
					break;
				}
			}

			// Every remaining user gets a fresh user list.
			foreach (String user in this.connections.Keys)
			{
				this.ListUsers(this.connections[user]);
			}
		}

		/// <summary>
		/// A name with no stored game only triggers the refresh; either way every connected client
		/// is sent the new list of open games.
		/// </summary>
		public void CancelGame(String username)
		{
			if (this.games.ContainsKey(username))
			{
				this.games.Remove(username);
			}

			if (this.gameOpen.ContainsKey(username))
			{
				this.gameOpen.Remove(username);
			}

			foreach (String user in this.connections.Keys)
			{
				ListGames(this.connections[user]);
			}
		}

		public void SynchGame(TcpClient handler, String username)
		{
			if (!this.games.ContainsKey(username))
			{
				this.Send(handler, "<server-message><command>error</command><data>Game is no longer available</data></command></server-message>");
				return;
			}

			String message = "<server-message><command>synch</command><data>";

			// The stored text is passed through Client.Compress, the counterpart of the
			// Client.Decompress that UpdateGame used to store it.
			message += Client.Compress(this.games[username]);
			message += "</data></server-message>";

			this.Send(handler, message);
		}

		public void SynchUpdates(TcpClient handler, String username)
		{
			if (!this.updates.ContainsKey(username))
			{
				this.Send(handler, "<server-message><command>error</command><data>Game is no longer available</data></command></server-message>");
				return;
			}

			String message = "<server-message><command>synch-update</command><data>";
			
			message += Client.Compress(this.updates[username]);
			message += "</data></server-message>";
			
			this.Send(handler, message);
		}

		/// <summary>
		/// Creates or replaces the host's game and reopens it for joining, even after a JoinGame
		/// closed it, then acks with info "ack".
		/// </summary>
		public void UpdateGame(TcpClient handler, String username, String gameData)
		{
			if (!this.games.ContainsKey(username))
			{
				this.games.Add(username, Client.Decompress(gameData));
			}
			else
			{
				this.games[username] = Client.Decompress(gameData);
			}

			if (!this.gameOpen.ContainsKey(username))
			{
				this.gameOpen.Add(username, true);
			}
			else
			{
				this.gameOpen[username] = true;
			}

			String message = "<server-message><command>info</command><info>ack</info></server-message>";
			this.Send(handler, message);
		}

		/// <summary>
		/// Unlike UpdateGame, this touches only updates and leaves gameOpen unchanged; the ack is
		/// "ack-update".
		/// </summary>
		public void UpdateUpdates(TcpClient handler, String username, String updateData)
		{
			if (!this.updates.ContainsKey(username))
			{
				this.updates.Add(username, Client.Decompress(updateData));
			}
			else
			{
				this.updates[username] = Client.Decompress(updateData);
			}

			String message = "<server-message><command>info</command><info>ack-update</info></server-message>";
			this.Send(handler, message);
		}

		/// <summary>
		/// username is the host whose game is joined and username2 is the joiner; the game must be
		/// open and its host still logged in.
		/// </summary>
		public void JoinGame(TcpClient handler, String username, String username2)
		{
			String message = "";

			if (!this.gameOpen.ContainsKey(username) || !this.gameOpen[username] || !this.connections.ContainsKey(username))
			{
				message = "<server-message><command>error</command><data>Game is no longer available</data></command></server-message>";
				this.Send(handler, message);
				return;
			}

			if (!this.gameOpen.ContainsKey(username))
			{
				this.gameOpen.Add(username, false);
			}
			else
			{
				// Closing the game removes it from later ListGames replies, so only one player can
				// join it.
				this.gameOpen[username] = false;
			}

			message = "<server-message><command>success</command><data>Successfully joined game</data></server-message>";
			this.Send(handler, message);

			// The host learns who joined; the joiner has already been sent the success reply.
			message = "<server-message><command>join</command><user>" + username2 + "</user></server-message>";
			this.Send(this.connections[username], message);
		}

		/// <summary>
		/// The query matches username and password together, so any row returned means the pair is
		/// valid.
		/// </summary>
		public void LoginUser(TcpClient handler, String username, String password)
		{
			// Check for the user/password combo.
			List<System.Collections.Generic.List<object>> userList = DatabaseManager.Instance.ExecuteQuery("main", "select * from users where username = \"" + EscapeSql(username) + "\" and password = \"" + EscapeSql(password) + "\"");

			String command = "";

			if (userList == null || userList.Count == 0)
			{
				command = "<server-message><command>error</command><data>User/password mismatch or user does not exist</data></command></server-message>";
				this.Send(handler, command);
				return;
			}

			if (this.connections.ContainsKey(username))
			{
				// A second login of a connected name rebinds the name to this new handler, yet the
				// reply is still an error and no lists are refreshed.
				this.connections[username] = handler;
				command = "<server-message><command>error</command><data>User is already logged in</data></command></server-message>";
				this.Send(handler, command);
				return;
			}

			if (!this.connections.ContainsKey(username))
			{
				this.connections.Add(username, handler);
			}

			command = "<server-message><command>success</command><data>User logged in!</data></command></server-message>";
			this.Send(handler, command);

			// After a successful login every connected client, the new one included, gets the
			// refreshed user list.
			foreach (String user in this.connections.Keys)
			{
				this.ListUsers(this.connections[user]);
			}
		}

		public void LogoutUser(TcpClient handler, String username)
		{
			// Check and see if this user already exists.
			List<System.Collections.Generic.List<object>> userList = DatabaseManager.Instance.ExecuteQuery("main", "select * from users where username = \"" + EscapeSql(username) + "\"");

			String command = "";

			if (userList == null || userList.Count == 0)
			{
				command = "<server-message><command>error</command><data>User does not exist</data></command></server-message>";
				this.Send(handler, command);
				return;
			}

			// Logout works only from the connection bound to the name, so another client cannot
			// end that user's session.
			if (!this.connections.ContainsKey(username) || this.connections[username] != handler)
			{
				command = "<server-message><command>error</command><data>User is not logged in</data></command></server-message>";
				this.Send(handler, command);
				return;
			}

			this.connections.Remove(username);
			command = "<server-message><command>success</command><data>User successfully logged out</data></command></server-message>";
			this.Send(handler, command);

			foreach (String user in this.connections.Keys)
			{
				this.ListUsers(this.connections[user]);
			}
		}
	}

	/// <summary>
	/// Owns one accepted client; the constructor starts a background reader thread, which keeps the
	/// object reachable for as long as it runs.
	/// </summary>
	public class ServerConnection
	{
		private TcpClient client;
		private StreamWriter streamOut;
		private StreamReader streamIn;
		private Thread thread;

		private Server server;

		public ServerConnection(Server server, TcpClient handler)
		{
			this.server = server;
			this.client = handler;
			this.streamOut = new StreamWriter(handler.GetStream());
			this.streamIn = new StreamReader(handler.GetStream());

			this.thread = new Thread(new ThreadStart(this.HandleMessages));
			// Background, so open connections do not keep the process alive once the foreground
			// threads end.
			this.thread.IsBackground = true;
			this.thread.Start();
		}

		/// <summary>
		/// Returns the text after the first occurrence of tag, up to the next '&lt;' or the end.
		/// Example: data &lt;username&gt;bob&lt;/username&gt; with tag &lt;username&gt; gives start
		/// 10 and value bob. Later occurrences are ignored.
		/// </summary>
		public static String ExtractValue(String data, String tag)
		{
			String value = "";
			int start = data.IndexOf(tag) + tag.Length;

			while (start > -1 && start < data.Length && data[start] != '<')
			{
				value += data[start++];
			}

			return value;
		}

		/// <summary>
		/// Collects the value after each occurrence of tag. After a value it skips past the next
		/// '&gt;' and the next round adds tag.Length at that spot, so occurrences must follow each
		/// closing tag directly, as in &lt;user&gt;a&lt;/user&gt;&lt;user&gt;b&lt;/user&gt;, which
		/// gives a and then b.
		/// </summary>
		public static List<String> ExtractValues(String data, String tag)
		{
			int start = data.IndexOf(tag);
			List<String> values = new List<String>();

			// The substring keeps the search within the rest of the string; once start reaches
			// data.Length it is empty and the loop ends.
			while (start > -1 && data.Substring(start).IndexOf(tag) != -1)
			{
				String value = "";
				start += tag.Length;

				while (start < data.Length && data[start] != '<')
				{
					value += data[start++];
				}

				values.Add(value);
				// Moves to the '>' of the end tag that follows the value; the increment below
				// steps past it.
				for (; start < data.Length && data[start] != '>'; start++)
					;

				start++;
			}

			return values;
		}

		/// <summary>
		/// Lines are appended to message until the accumulated text ends with &lt;/message&gt;, so
		/// one command may span several lines; the buffer is cleared after each complete message.
		/// </summary>
		private void HandleMessages()
		{
			String message = "";

			try
			{
				while (true)
				{
					String part = this.streamIn.ReadLine();

					// The client closed the connection without a disconnect command.
					if (part == null)
					{
						// Locked like every dispatch, since DisconnectUser changes the shared
						// connections dictionary.
						lock (this.server)
						{
							this.server.DisconnectUser(this.client);
						}
						break;
					}

					if (part != null)
					{
						message += part;

						if (message.EndsWith("</message>"))
						{
							// Try parsing
							lock (this.server)
							{
							// Commands are matched by substring in this order and the first match
							// wins; the closing tags keep synch from matching synch-updates and
							// update from matching update-updates.
							if (message.IndexOf("<command>register</command>") != -1)
							{
								String username = ServerConnection.ExtractValue(message, "<username>");
								String password = ServerConnection.ExtractValue(message, "<password>");

								this.server.RegisterUser(this.client, username, password);
							}
							else if (message.IndexOf("<command>login</command>") != -1)
							{
								String username = ServerConnection.ExtractValue(message, "<username>");
								String password = ServerConnection.ExtractValue(message, "<password>");

								if (OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
								{
									GameInstance.NOPLn("LOGIN: " + username);
								}

								this.server.LoginUser(this.client, username, password);
							}
							else if (message.IndexOf("<command>logout</command>") != -1)
							{
								String username = ServerConnection.ExtractValue(message, "<username>");

								this.server.LogoutUser(this.client, username);
							}
							else if (message.IndexOf("<command>chat-broadcast</command>") != -1)
							{
								String text = ServerConnection.ExtractValue(message, "<text>");

								this.server.ChatBroadcast(text, this.client);
							}
							else if (message.IndexOf("<command>chat-directed</command>") != -1)
							{
								String text = ServerConnection.ExtractValue(message, "<text>");
								String username = ServerConnection.ExtractValue(message, "<username>");

								this.server.ChatDirected(text, username, this.client);
							}
							else if (message.IndexOf("<command>users</command>") != -1)
							{
								this.server.ListUsers(this.client);
							}
							else if (message.IndexOf("<command>games</command>") != -1)
							{
								this.server.ListGames(this.client);
							}
							else if (message.IndexOf("<command>disconnect</command>") != -1)
							{
								this.server.DisconnectUser(this.client);
								// Ends the read loop and with it this connection's thread.
								break;
							}
							else if (message.IndexOf("<command>synch</command>") != -1)
							{
								String username = ServerConnection.ExtractValue(message, "<username>");

								this.server.SynchGame(this.client, username);
							}
							else if (message.IndexOf("<command>update</command>") != -1)
							{
								String username = ServerConnection.ExtractValue(message, "<username>");
								String data = ServerConnection.ExtractValue(message, "<data>");

								this.server.UpdateGame(this.client, username, data);
							}
							else if (message.IndexOf("<command>synch-updates</command>") != -1)
							{
								String username = ServerConnection.ExtractValue(message, "<username>");
								
								this.server.SynchUpdates(this.client, username);
							}
							else if (message.IndexOf("<command>update-updates</command>") != -1)
							{
								String username = ServerConnection.ExtractValue(message, "<username>");
								String data = ServerConnection.ExtractValue(message, "<data>");
								
								this.server.UpdateUpdates(this.client, username, data);
							}
							else if (message.IndexOf("<command>join</command>") != -1)
							{
								String username1 = ServerConnection.ExtractValue(message, "<username>");
								String username2 = ServerConnection.ExtractValue(message, "<username2>");

								this.server.JoinGame(this.client, username1, username2);
							}
							else if (message.IndexOf("<command>cancel</command>") != -1)
							{
								String username = ServerConnection.ExtractValue(message, "<username>");

								// Cancels the game of the name given in the message, whichever
								// connection sent it.
								this.server.CancelGame(username);
							}
							else if (message.IndexOf("<command>info</command>") != -1)
							{
								String info = ServerConnection.ExtractValue(message, "<info>");
								String username = ServerConnection.ExtractValue(message, "<username>");

								this.server.DirectInformation(info, username, this.client);
							}
							else if (message.IndexOf("<command>wait</command>") != -1)
							{
								String info = ServerConnection.ExtractValue(message, "<info>");
								String username = ServerConnection.ExtractValue(message, "<username>");
								
								this.server.Wait(info, username, this.client);
							}
							}

							// Cleared even when no command matched, so unrecognised messages are
							// dropped.
							message = "";
						}
					}
				}
			}
			catch (Exception e)
			{
				// An exception from a read or from any handler also disconnects the user before it
				// is logged.
				lock (this.server)
				{
					this.server.DisconnectUser(this.client);
				}
				Resources.Logs.LogManager.Instance.AddMessage(2, "Error receiving data: " + e.Message);
				Resources.Logs.LogManager.Instance.AddMessage(2, "Stack trace: " + e.StackTrace);
			}
		}
	}
}

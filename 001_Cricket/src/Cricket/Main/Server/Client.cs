/*
 * Connects to a server over TCP, sends it one XML-like command per line and runs a background
 * thread that reads the replies and hands each one to registered handlers. Start opens the
 * connection and starts the reader thread. The command methods build a message string with Escape
 * and pass it to Send. Game data goes through Compress, and Decompress reverses it. The reader
 * appends incoming text to the shared response buffer, cuts out each complete server-message, and
 * calls every handler whose key occurs in it, holding the lock on the events dictionary that the
 * Register and Deregister methods also take. Stop sends a disconnect, waits, then closes the
 * socket, which ends the reader.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Text;
using System.IO.Compression;

using Cricket.Main;
using Cricket.Main.GameObject;
using Resources.Logs;

namespace Cricket.Main.Server
{
    public class Client
    {
        /// <summary>
        /// Handlers receive the whole received message, including its server-message tags, together
        /// with the client that read it.
        /// </summary>
        public delegate void MessageEvent(string message, Client client);

        /// <summary>
        /// Keys are matched as substrings anywhere in a received message rather than parsed as
        /// commands, so one message can fire several handlers.
        /// </summary>
        private Dictionary<string, MessageEvent> events;
        private string username = "";
        private TcpClient client;
        private StreamWriter streamOut;
        private StreamReader streamIn;
        /// <summary>
        /// Created here but started only by Start; a thread object cannot be started twice.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// Checked only between reads, so clearing it alone does not end a blocked Read; closing
        /// the socket in Stop does.
        /// </summary>
        private bool running;
        /// <summary>
        /// Text read from the network that has not yet been cut into complete messages; it is
        /// written by the reader thread.
        /// </summary>
        private string response = "";

        public Client(string username)
        {
            this.username = username;
            client = new TcpClient();
            events = new Dictionary<string, MessageEvent>();
            thread = new Thread(new ThreadStart(HandleMessages));
        }

        public string Username
        {
            get { return username; }
        }

        public void ClearEvents()
        {
            lock (events)
                events.Clear();
        }

        /// <summary>
        /// One handler per key: registering an existing key replaces its handler.
        /// </summary>
        public void RegisterEvent(string command, MessageEvent newEvent)
        {
            lock (events)
            {
                if (!events.ContainsKey(command))
                    events.Add(command, newEvent);
                else
                    events[command] = newEvent;
            }
        }

        public void DeregisterEvent(string command)
        {
            lock (events)
            {
                if (events.ContainsKey(command))
                    events.Remove(command);
            }
        }

        /// <summary>
        /// Any exception from connecting, opening the streams or starting the thread makes this
        /// return false instead of throwing.
        /// </summary>
        public bool Start(IPAddress address, int port)
        {
            try
            {
                client.Connect(new IPEndPoint(address, port));
                streamOut = new StreamWriter(client.GetStream());
                streamIn = new StreamReader(client.GetStream());
                running = true;
                thread.Start();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        // A value's markup characters go as entities, so that they cannot end its tag or add fields to the message.
        private static string Escape(string value)
        {
            // A null value is returned unchanged, so concatenating it produces an empty tag body.
            if (value == null)
                return value;

            // The ampersand is replaced first so the entities added afterwards are not escaped
            // again: "a<b" becomes "a&lt;b", whereas replacing it last would give "a&amp;lt;b".
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        public void Register(string username, string password)
        {
            string message = "<message><command>register</command><username>" + Escape(username) + "</username><password>" + Escape(password) + "</password></message>";
            Send(message);
        }

        public void Login(string username, string password)
        {
            string message = "<message><command>login</command><username>" + Escape(username) + "</username><password>" + Escape(password) + "</password></message>";
            Send(message);
        }

        public void Logout(string username)
        {
            string message = "<message><command>logout</command><username>" + Escape(username) + "</username></message>";
            Send(message);
        }

        public void ChatBroadcast(string text)
        {
            string message = "<message><command>chat-broadcast</command><text>" + Escape(text) + "</text></message>";
            Send(message);
        }

        public void ChatDirected(string text, string username)
        {
            // Substring(1) sends the username without its first character, so "xbob" sends "bob";
            // an empty string throws here, before Send is reached.
            string message = "<message><command>chat-directed</command><text>" + Escape(text) + "</text><username>" + Escape(username.Substring(1)) + "</username></message>";
            Send(message);
        }

        public void DirectInfo(string text, string username)
        {
            string message = "<message><command>info</command><info>" + Escape(text) + "</info><username>" + Escape(username) + "</username></message>";
            Send(message);
        }

        public void Wait(string text, string username)
        {
            string message = "<message><command>wait</command><info>" + Escape(text) + "</info><username>" + Escape(username) + "</username></message>";
            Send(message);
        }

        public void ListUsers()
        {
            string message = "<message><command>users</command></message>";
            Send(message);
        }

        public void ListGames()
        {
            string message = "<message><command>games</command></message>";
            Send(message);
        }

        public void SynchGame(string username)
        {
            string message = "<message><command>synch</command><username>" + Escape(username) + "</username></message>";
            Send(message);
        }

        public void SynchUpdates(string username)
        {
            string message = "<message><command>synch-updates</command><username>" + Escape(username) + "</username></message>";
            Send(message);
        }

        /// <summary>
        /// Output layout is the UTF-8 byte length of the text in four bytes (host byte order, from
        /// BitConverter), followed by the gzip data, all Base64-encoded. For "abc" on a
        /// little-endian machine the prefix is 03 00 00 00.
        /// </summary>
        public static string Compress(string text)
        {
            try
            {
                byte[] buffer = Encoding.UTF8.GetBytes(text);
                using (MemoryStream compressedStream = new MemoryStream())
                {
                    // The using block must close before reading, because disposing the gzip stream
                    // writes its final block; leaveOpen keeps the memory stream usable afterwards.
                    using (GZipStream zipper = new GZipStream(compressedStream, CompressionMode.Compress, true))
                        zipper.Write(buffer, 0, buffer.Length);

                    // Rewinds so the Read below starts at the first compressed byte rather than at
                    // the end.
                    compressedStream.Position = 0;

                    byte[] compressedData = new byte[compressedStream.Length];
                    compressedStream.Read(compressedData, 0, compressedData.Length);

                    byte[] gZipBuffer = new byte[compressedData.Length + 4];
                    System.Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
                    System.Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gZipBuffer, 0, 4);
                    return Convert.ToBase64String(gZipBuffer);
                }
            }
            catch (Exception e)
            {
                if (Cricket.Main.GameObject.OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
                    GameInstance.NOPLn("Error: " + e.Message);

                if (Cricket.Main.GameObject.OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
                    GameInstance.NOPLn("Stack: " + e.StackTrace);

                LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error compressing data: " + e.Message);
                LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Stack trace: " + e.StackTrace);
            }

            // Reached only after an exception, for example null text, so callers get null instead
            // of an error.
            return null;
        }

        public static string Decompress(string compressedText)
        {
            try
            {
                byte[] gZipBuffer = Convert.FromBase64String(compressedText);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // The length prefix comes first; a buffer shorter than four bytes throws here
                    // and ends in the catch.
                    int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
                    if (dataLength < 0)
                        throw new InvalidDataException("Invalid data length: " + dataLength);

                    // Only the bytes after the four-byte prefix are gzip data.
                    memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

                    memoryStream.Position = 0;
                    using (MemoryStream output = new MemoryStream())
                    {
                        using (GZipStream zipper = new GZipStream(memoryStream, CompressionMode.Decompress))
                        {
                            byte[] chunk = new byte[4096];
                            int read;
                            // Stops once the prefixed length is reached or the stream ends, and
                            // never asks for more than remains. For dataLength 10000 the reads
                            // request 4096, 4096, then 1808 bytes; if the stream ends early, a
                            // shorter string results.
                            while (output.Length < dataLength &&
                                   (read = zipper.Read(chunk, 0, (int)Math.Min(chunk.Length, dataLength - output.Length))) > 0)
                            {
                                output.Write(chunk, 0, read);
                            }
                        }

                        // GetBuffer can be larger than the data written, so only output.Length
                        // bytes are decoded.
                        return Encoding.UTF8.GetString(output.GetBuffer(), 0, (int)output.Length);
                    }
                }
            }
            catch (Exception e)
            {
                if (Cricket.Main.GameObject.OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
                    GameInstance.NOPLn("Error: " + e.Message);

                if (Cricket.Main.GameObject.OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
                    GameInstance.NOPLn("Stack: " + e.StackTrace);

                LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error decompressing data: " + e.Message);
                LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Stack trace: " + e.StackTrace);
            }

            return null;
        }

        public void UpdateGame(string username, string gameData)
        {
            // The Base64 from Compress contains only letters, digits, '+', '/' and '=', so it
            // needs no escaping; a null result leaves the data tag empty.
            string message = "<message><command>update</command><username>" + Escape(username) + "</username><data>" + Compress(gameData) + "</data></message>";
            Send(message);
        }

        public void UpdateUpdates(string username, string updateData)
        {
            string message = "<message><command>update-updates</command><username>" + Escape(username) + "</username><data>" + Compress(updateData) + "</data></message>";
            Send(message);
        }

        public void CancelGame(string username)
        {
            string message = "<message><command>cancel</command><username>" + Escape(username) + "</username></message>";
            Send(message);
        }

        public void JoinGame(string username)
        {
            // username2 is this client's own name, taken from the constructor.
            string message = "<message><command>join</command><username>" + Escape(username) + "</username><username2>" + Escape(Username) + "</username2></message>";
            Send(message);
        }

        /// <summary>
        /// Failures are logged, not thrown, so callers cannot tell whether a message went out.
        /// </summary>
        public void Send(string message)
        {
            try
            {
                if (Cricket.Main.GameObject.OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
                    GameInstance.NOPLn("SENT: " + message + "\n");

                // A new writer is used on each call and is never disposed, because disposing a
                // StreamWriter would also close the network stream.
                StreamWriter writer = new StreamWriter(client.GetStream());
                // WriteLine ends each message with a line break, which separates messages on the
                // wire.
                writer.WriteLine(message);
                writer.Flush();
                writer = null;
            }
            catch (Exception e)
            {
                LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Error sending data: " + e.Message);
                LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Stack trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Blocks the calling thread for five seconds so the disconnect can go out before the
        /// socket closes.
        /// </summary>
        public void Stop()
        {
            Send("<message><command>disconnect</command></message>");
            System.Threading.Thread.Sleep(5000);
            running = false;
            // Closing the socket makes the reader's pending Read return 0 or throw, which ends
            // HandleMessages.
            client.Close();
        }

        /// <summary>
        /// Discards any partly received message still held in the buffer.
        /// </summary>
        public void Flush()
        {
            response = "";
        }

        private void HandleMessages()
        {
            char[] buff = new char[1024];
            try
            {
                while (running)
                {
                    // Read blocks until data arrives; a count of 0 means the connection was closed
                    // and ends the loop.
                    int count = streamIn.Read(buff, 0, 1024);
                    if (count == 0)
                        break;

                    string readString = "";
                    for (int i = 0; i < count; i++)
                        readString += buff[i];

                    if (readString.Length > 0)
                        response += readString;

                    // Discards any text ahead of the opening tag, so "xx<server-message>…" keeps
                    // only the part from the tag onward.
                    while (response.Length > 0 && !response.StartsWith("<server-message>"))
                        response = response.Remove(0, 1);

                    // An incomplete message stays in the buffer until a later read supplies its
                    // closing tag.
                    while (response.IndexOf("</server-message>") != -1)
                    {
                        // One message at a time: each comes on its own line, and several can arrive in one read.
                        string message = response.Substring(0, response.IndexOf("</server-message>") + "</server-message>".Length);

                        if (Cricket.Main.GameObject.OptionsManager.Instance.OUT_DEBUG && GameInstance.VERBOSE)
                            GameInstance.NOPLn("RECEIVED: " + message + "\n");

                        lock (events)
                        {
                            // Handlers run with the lock held, and the keys are copied first so a
                            // handler can change the dictionary without breaking the enumeration;
                            // the lock is reentrant on the same thread.
                            string[] keys = new string[events.Keys.Count];
                            events.Keys.CopyTo(keys, 0);

                            foreach (string command in keys)
                            {
                                // Plain substring test: a key "chat" also fires for a message
                                // containing "chat-broadcast".
                                if (message.IndexOf(command) != -1)
                                    events[command](message, this);
                            }
                        }

                        // TrimStart removes the line break between messages so the next one begins
                        // with its opening tag.
                        response = response.Substring(message.Length).TrimStart();
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the reader thread for good, and the client does not
                // reconnect.
                LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Client network error: " + e.Message);
                LogManager.Instance.AddMessage(LogManager.LOG_ERROR, "Stack trace: " + e.StackTrace);
            }
        }
    }
}

/*
 * Serves HTTP on a given port from files in the app package, and takes raw file pushes on the next
 * port up. Each connection on the main port is read in 8 KB blocks. Multipart upload bodies are
 * streamed to a local temporary file while the request text builds up. The text is then parsed
 * into PostParameter entries, and WriteResponseAsync routes the request: a login redirect for
 * addresses not yet authorized, then the custom rewrite hook, then a pagesMap lookup that either
 * sends a packaged file wrapped in header and footer or renders a PageInterface. A timer
 * broadcasts a UDP datagram to port+2 every ten seconds until Dispose stops it along with both
 * listeners.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Networking;
using Windows.Networking.Connectivity;
using Windows.Networking.Sockets;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using EasyHttpServer.Utils;



namespace EasyHttpServer.Server
{
    /// <summary>
    /// Owns two socket listeners and a broadcast timer; its public fields (pages, custom hook,
    /// default page, login switch) are meant to be set before requests arrive, because every
    /// request reads them.
    /// </summary>
    public class HttpServer : IDisposable
    {
        /// <summary>
        /// Size of every socket read. In ProcessRequestAsync a read shorter than this is taken as
        /// the end of the request, so the value also decides when reading stops.
        /// </summary>
        private const uint BufferSize = 8192;
        public static bool speedConnection = false;

        /// <summary>
        /// Matched against the bare file name of the requested path, so two entries that differ
        /// only in folder resolve to the first match.
        /// </summary>
        public List<HttpServerPage> pagesMap = new List<HttpServerPage>();
       
        /// <summary>
        /// When set, gets the first chance to answer each authorized request; its server property
        /// is reassigned before every call.
        /// </summary>
        public CustomPageInterface customPageInterface;
        /// <summary>
        /// Target of the redirect after a successful login; its pagePath is read at that moment, so
        /// it must be set before anyone logs in.
        /// </summary>
        public HttpServerPage defaultpage;

        /// <summary>
        /// Main HTTP listener, bound to port.
        /// </summary>
        private readonly StreamSocketListener listener;
        /// <summary>
        /// File-push listener, bound to port+1.
        /// </summary>
        private readonly StreamSocketListener listenerFiles;
        /// <summary>
        /// When true, the remote-address check in WriteResponseAsync is skipped and every path is
        /// served.
        /// </summary>
        public bool removeLogin = false;
        int port = -1;
        /// <summary>
        /// Parent of the destination folders for pushed files that don't end in ".mm"; it must be
        /// set before such a push, since GetFolderAsync is called on it.
        /// </summary>
        public static StorageFolder lastFolder;

        /// <summary>
        /// Drives dt_Tick; stopped in Dispose.
        /// </summary>
        private DispatcherTimer dt;

        /// <summary>
        /// Walks the host names in system order and returns the canonical name of the first one
        /// that has IP information and an adapter whose IANA interface type is 71; returns null
        /// when none matches.
        /// </summary>
        public string GetWiFiIpAddress(){
            foreach (var hostname in NetworkInformation.GetHostNames())
            {
                // Host names without IP information are skipped before NetworkAdapter is read from
                // them.
                if (hostname.IPInformation != null &&
                    hostname.IPInformation.NetworkAdapter.IanaInterfaceType == 71)
                {
                    return hostname.CanonicalName;
                }
            }
            return null;
        }

        /// <summary>
        /// Raised once for every block read on the main port, not once per connection.
        /// </summary>
        public event ConnectedEventHandler Connected;
        /// <summary>
        /// Raised whenever EndTransfer.html is requested, before that page is served.
        /// </summary>
        public event NewFileEventHandler NewFile;
        /// <summary>
        /// Raised whenever UploadComplete.html is requested, before that page is served.
        /// </summary>
        public event UploadCompleteEventHandler UploadComplete;

        /// <summary>
        /// Handlers are attached before binding starts, so the first connection already finds them.
        /// BindServiceNameAsync is not awaited, so the constructor returns while binding is still
        /// running.
        /// </summary>
        public HttpServer(int port)
        {
            this.port = port;
            listener = new StreamSocketListener();
            // Each connection runs in its own async void handler, so requests can overlap and all
            // of them share the fields of this object.
            listener.ConnectionReceived += (s, e) => ProcessRequestAsync(e.Socket);
            listener.BindServiceNameAsync(port.ToString());

            listenerFiles = new StreamSocketListener();
            listenerFiles.ConnectionReceived += (s, e) => ProcessRequestAsyncFiles(e.Socket);
            listenerFiles.BindServiceNameAsync((port+1).ToString());

            // send stats
            Util.sendStats("YOUR_STATS_APP_ID");

            // DispatcherTimer ticks on the dispatcher of the thread that created it, every ten
            // seconds.
            dt = new DispatcherTimer();
            dt.Interval = TimeSpan.FromSeconds(10);
            dt.Tick += dt_Tick;
            dt.Start();
        }

        private async void dt_Tick(object sender, object e)
        {
            var ds = new Windows.Networking.Sockets.DatagramSocket();

            using (IOutputStream outputStream = await ds.GetOutputStreamAsync(new Windows.Networking.HostName("255.255.255.255"), (port + 2).ToString()))
            {
                using (DataWriter writer = new DataWriter(outputStream))
                {
                    var d = System.Text.Encoding.UTF8.GetBytes("Remote Device Manager");
                    writer.WriteBytes(d);
                    await writer.StoreAsync();
                }
            }
        }

        /// <summary>
        /// Closes both listeners and stops the broadcast timer. Connections already being handled
        /// keep their own sockets.
        /// </summary>
        public void Dispose()
        {
            listener.Dispose();
            listenerFiles.Dispose();
            dt.Stop();
        }

        /// <summary>
        /// Writes the redirect header built by Util.getRedirectHeader for path. It does not flush,
        /// and it always returns true.
        /// </summary>
        public async Task<bool> redirectToPage(String path, Stream resp)
        {
            byte[] bytes;

            String header = Util.getRedirectHeader(path);
            bytes = Encoding.UTF8.GetBytes(header);
            await resp.WriteAsync(bytes, 0, bytes.Length);

            return true;
        }

        /// <summary>
        /// Loads and reads one byte at a time until '\n', drops every '\r', and turns each byte
        /// into one char. A multi-byte UTF-8 sequence therefore becomes several separate chars.
        /// </summary>
        private static async Task<String> StreamReadLine(DataReader reader)
        {
            int next_char;
            string data = "";
            while (true)
            {
                await reader.LoadAsync(1);
                next_char = reader.ReadByte();
                if (next_char == '\n') break;
                if (next_char == '\r') continue;
                data += Convert.ToChar(next_char);
            }
            return data;
        }

        /// <summary>
        /// Receives one pushed file. The first block carries a 32-bit name length at offset 12 in
        /// machine byte order and the UTF-8 name from offset 16; everything after the name is file
        /// data. Example: a name length of 10 with a full 8192-byte first read writes 8192 − 26 =
        /// 8166 data bytes. Reading then continues until the sender closes.
        /// </summary>
        private async void ProcessRequestAsyncFiles(StreamSocket socket)
        {
            StorageFile tmpFile = null;
            Stream writeStream = null;

            using (IInputStream input = socket.InputStream)
            {
                byte[] requestText;
                IBuffer buffer;

                requestText = new byte[BufferSize];
                buffer = requestText.AsBuffer();

                // first block: name length at offset 12, file name from offset 16, then file data
                await input.ReadAsync(buffer, BufferSize, InputStreamOptions.Partial);
                int nameLength = BitConverter.ToInt32(requestText, 12);
                // A name that doesn't fit in the block received is no file: the connection is dropped.
                if (nameLength < 0 || nameLength > (int)buffer.Length - 16)
                    return;
                String fileName = Encoding.UTF8.GetString(requestText, 16, nameLength);

                // Only the file name part is used, so the file lands directly in LocalFolder.
                // ReplaceExisting overwrites an earlier push of the same name that was never
                // moved.
                tmpFile = await ApplicationData.Current.LocalFolder.CreateFileAsync(Path.GetFileName(fileName), CreationCollisionOption.ReplaceExisting);
                writeStream = await tmpFile.OpenStreamForWriteAsync();
                await writeStream.WriteAsync(buffer.ToArray(), 16 + nameLength, (int)buffer.Length - (nameLength + 16));
                writeStream.Flush();

                // A read that returns zero bytes means the sender has closed its side; that ends
                // the loop.
                await input.ReadAsync(buffer, BufferSize, InputStreamOptions.Partial);
                uint length = buffer.Length;
                while (length > 0)
                {
                    await writeStream.WriteAsync(buffer.ToArray(), 0, (int)buffer.Length);
                    writeStream.Flush();
                    await input.ReadAsync(buffer, BufferSize, InputStreamOptions.Partial);
                    length = buffer.Length;
                }
                writeStream.Flush();
                writeStream.Dispose();

                // The destination is the last directory segment of the pushed name:
                // "C:\x\Docs\a.txt" gives "C:\x\Docs" and then "Docs".
                String folderName = Path.GetDirectoryName(fileName);
                folderName = folderName.Substring(folderName.LastIndexOf("\\") + 1);

                // ".mm" files replace the whole undo history: the Undos folder in TemporaryFolder
                // is emptied, and the file becomes its only entry under the name "0._mm".
                if (fileName.EndsWith(".mm"))
                {
                    await ApplicationData.Current.TemporaryFolder.CreateFolderAsync("Undos", CreationCollisionOption.OpenIfExists);
                    StorageFolder undoFolder = await ApplicationData.Current.TemporaryFolder.GetFolderAsync("Undos");
                    await Util.DeleteFolderContentsAsync(undoFolder, StorageDeleteOption.Default);
                    await tmpFile.MoveAsync(undoFolder, "0._mm", NameCollisionOption.ReplaceExisting);
                }
                else
                {
                    // The subfolder of lastFolder must already exist, because GetFolderAsync opens
                    // it but does not create it. An existing file of the same name there is
                    // replaced.
                    await tmpFile.MoveAsync(await lastFolder.GetFolderAsync(folderName), Path.GetFileName(fileName), NameCollisionOption.ReplaceExisting);
                }
            }
        }

        /// <summary>
        /// Reads the whole request into text, streams the data of an upload part to the file
        /// "tmp_upload", parses form fields into postData, and then hands the path, the fields and
        /// the remote address to WriteResponseAsync.
        /// </summary>
        private  async void ProcessRequestAsync(StreamSocket socket)
        {
            StorageFile tmpFile = null;
            Stream writeStream = null;

            StringBuilder request = new StringBuilder();
            int l = 0;
            List<PostParameter> postData = new List<PostParameter>();

            String ip = socket.Information.RemoteAddress.ToString();

            using (IInputStream input = socket.InputStream)
            {
                byte[] requestText;
                IBuffer buffer;
                
                requestText = new byte[BufferSize];
                buffer = requestText.AsBuffer();
                // length holds the byte count of the latest read, which is all that ends or
                // continues the loop.
                uint length = BufferSize;
                // True while a multipart part's data runs on past the current block and is still
                // being written to tmp_upload.
                bool writeData = false;

                while (true)
                {
                    await input.ReadAsync(buffer, BufferSize, InputStreamOptions.Partial);
                    length = buffer.Length;
                      
                    String temp = Encoding.UTF8.GetString(requestText, 0, (int)length);

                    if (Connected != null)
                        Connected(this);
                      
                    // A block that continues an upload is written whole. If the block is short it
                    // is the last one: it is cut two bytes before the first boundary-dash match
                    // (the line break ahead of the boundary), and the file is closed.
                    if (writeData)
                    {
                        if (length < BufferSize)
                        {
                            requestText.CopyTo(0, buffer, 0, (int)length);
                            int[] end = buffer.ToArray().Locate(HttpServerUtility.boundaryDashesPattern);
                            await writeStream.WriteAsync(buffer.ToArray(), 0, end.GetLength(0) > 0 ? end[0] - 2 : (int)buffer.Length);
                            writeStream.Flush();
                            writeStream.Dispose();
                            writeData = false;
                        }
                        else
                        {
                            await writeStream.WriteAsync(buffer.ToArray(), 0, (int)buffer.Length);
                            l += (int)length;
                        }
                    }
                      
                    // The block holding the headers sets up the upload. start is the second match
                    // of HttpServerUtility.pattern. lHeader is taken four bytes past the first
                    // header-end match after start, which is where that part's data begins.
                    if (temp.Contains("Content-Length:"))
                    {
                        int[] pos = requestText.Locate(HttpServerUtility.pattern);
                        if (pos.GetLength(0) > 1)
                        {
                            int start = pos[1];
                            // Locate()[0] assumes a header end exists after start; a block without
                            // one throws here.
                            int lHeader = requestText.Locate(HttpServerUtility.headerEndPattern, start)[0] + 4;

                            int[] emptyValueMatches = requestText.Locate(HttpServerUtility.emptyValuePattern, start);

                            int[] boundaryMatches = requestText.Locate(HttpServerUtility.boundaryDashesPattern, lHeader);

                            // The part is treated as carrying data when no empty-value match
                            // follows start, or when the first empty-value match lies after the
                            // first boundary, so it belongs to a later part.
                            bool partHasData = false;
                            if (emptyValueMatches.GetLength(0) == 0)
                                partHasData = true;
                            if (emptyValueMatches.GetLength(0) != 0 && boundaryMatches.GetLength(0) != 0 && emptyValueMatches[0] > boundaryMatches[0])
                                partHasData = true;

                            if (lHeader > 0 && partHasData)
                            {
                                writeData = true;
                                // Each upload reuses the single file "tmp_upload", so a new upload
                                // overwrites the previous one.
                                tmpFile = await ApplicationData.Current.LocalFolder.CreateFileAsync("tmp_upload", CreationCollisionOption.ReplaceExisting);
                                writeStream = await tmpFile.OpenStreamForWriteAsync();
                            }

                            if (writeData)
                            {
                                byte[] buffer2 = new byte[(int)length - lHeader];

                                // When the closing boundary is in this same block, only the bytes
                                // from lHeader up to two before it are written. Example: lHeader
                                // 300 and boundary 1000 give 698 bytes, and the file is closed.
                                // Otherwise the rest of the block is written and writeData stays
                                // set.
                                if (boundaryMatches.GetLength(0) > 0)
                                {
                                    byte[] buffer3 = new byte[boundaryMatches[0] - lHeader - 2];
                                    requestText.CopyTo(lHeader, buffer3.AsBuffer(), 0, boundaryMatches[0] - lHeader - 2);

                                    await writeStream.WriteAsync(buffer3, 0, buffer3.Length);
                                    writeData = false;
                                    writeStream.Flush();
                                    writeStream.Dispose();
                                }
                                else
                                {
                                    requestText.CopyTo(lHeader, buffer2.AsBuffer(), 0, (int)length - lHeader);

                                    await writeStream.WriteAsync(buffer2, 0, buffer2.Length);
                                    l += (int)length - lHeader;
                                }
                            }
                        }
                    }

                    // Text is only appended while the builder holds fewer than 51200 chars, so a
                    // large upload body is not kept in memory. A block that begins under the limit
                    // is appended whole, so the total can pass it by up to one block.
                    if (request.Length < 51200)
                        request.Append(temp);

                    // Outside an upload, a short read ends the request. A request whose size is an
                    // exact multiple of BufferSize needs one more read, which returns only when
                    // more data arrives or the client closes.
                    if (!writeData)
                    {
                        if (length < BufferSize)
                            break;
                    }
                }
            }

            if (request.ToString().Contains("Content-Length:"))
            {
                // Any index or conversion error in the parsing below ends parsing early.
                // Parameters already added stay in postData, and the response is still sent.
                try
                {
                    String[] lines = request.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None);
                    // For a URL-encoded post, an empty second-to-last line means the last line is
                    // the body, split on '&' and '='. '+' becomes a space before "%2B" becomes
                    // '+', so "a=1+2%2B3" yields "1 2+3". Other percent escapes stay as sent.
                    if (lines[lines.Length - 2].Equals(string.Empty))
                    {
                        String content = lines[lines.Length - 1];
                        string[] pars = content.Split(new char[] { '&' });
                        foreach (String param in pars)
                        {
                            string[] par = param.Split(new char[] { '=' });
                            PostParameter pp = new PostParameter();
                            pp.name = par[0];
                            if (par.Length > 1)
                                pp.value = par[1].Trim().Replace("\0", "").Replace("+", " ").Replace("%2B", "+");

                            postData.Add(pp);
                        }
                    }

                    int j = 0;
                    foreach (String param in lines)
                    {

                        if (param.StartsWith("Content-Length:"))
                        {
                            int l2 = Convert.ToInt32(param.Split(':')[1].Trim());
                            // When a Content-Length header is followed by exactly two more lines,
                            // the last one is read as a single name=value pair.
                            if (lines.GetLength(0) == j + 3)
                            {

                                string[] pars = lines[j + 2].Split(new char[] { '=' });
                                PostParameter pp = new PostParameter();
                                pp.name = pars[0];
                                pp.value = pars[1].Trim().Replace("\0", "").Replace("+", " ").Replace("%2B", "+");

                                postData.Add(pp);
                            }
                        }

                        // upload or multi-part post
                        if (param.StartsWith("Content-Disposition:"))
                        {
                            // pst points just past name=". A plain field has a blank line, then
                            // its value, then a line starting with "----". A file part instead has
                            // a content-type line and a blank line before its data.
                            int pst = param.IndexOf("name=\"") + 6;
                            if (lines[j + 3].StartsWith("----"))
                            {
                                PostParameter pp = new PostParameter();
                                pp.name = param.Substring(pst, param.IndexOf("\"", pst + 1) - pst);

                                pp.value = lines[j + 2].Replace("\0", "").Replace("+", " ").Replace("%2B", "+");
                                postData.Add(pp);
                            }
                            else
                            {
                                // For a file part, the parameter value is the client's file name,
                                // and contentFile points to tmp_upload as written above.
                                int pst2 = param.IndexOf("filename=\"") + 10;
                                PostParameter pp = new PostParameter();
                                pp.name = param.Substring(pst, param.IndexOf("\"", pst+1) - pst);

                                pp.value = param.Substring(pst2, param.IndexOf("\"", pst2+1) - pst2);
                                pp.contentFile = tmpFile;
                                postData.Add(pp);
                            }
                        }

                        j++;

                    }
                }
                catch
                {
                    
                }
            }

            using (IOutputStream output = socket.OutputStream)
            {
                // The path is the second space-separated token of the first line, and a trailing
                // '?' is dropped. When there is no second token nothing is written, and disposing
                // the stream closes the connection.
                String path = request.ToString().Split('\n')[0];
                String[] requestLine = path.Split(' ');
                if (requestLine.Length > 1)
                {
                    path = requestLine[1];
                    if (path.EndsWith("?"))
                    {
                        path = path.Substring(0, path.Length - 1);
                    }
                    // Any exception while responding is discarded, so the client may receive a
                    // partial response or none at all.
                    try
                    {
                        await WriteResponseAsync(path, output, postData, ip);
                    }
                    catch
                    {

                    }
                }
            }
        }

        public delegate void ConnectedEventHandler(Object sender);
        public delegate void NewFileEventHandler(Object sender);
        public delegate void UploadCompleteEventHandler(Object sender);

        /// <summary>
        /// Writes the full HTTP response for one request. Unauthorized addresses are redirected to
        /// the login page. Authorized requests go to the rewrite hook, then to pagesMap, then to
        /// plain package files. A missing file becomes a 404, and the stream is always flushed.
        /// </summary>
        private async Task WriteResponseAsync(String path, IOutputStream os, List<PostParameter> values, String address)
        {
            
            using (Stream resp = os.AsStreamForWrite())
            {
                // The exempt suffixes are those of the page itself, without its query string.
                String pagePath = path.Split('?')[0];
                // The address is compared as the string form of the remote address, so one login
                // authorizes every client that shares that address.
                if (!removeLogin && !Util.authorizedIp.Contains(address) && !pagePath.EndsWith("login.html") && !pagePath.EndsWith(".css") && !pagePath.EndsWith(".js") && !pagePath.EndsWith("bg-login.jpg"))
                {
                    string h = Util.getRedirectHeader("/login.html");
                    byte[] bytes = Encoding.UTF8.GetBytes(h);
                    await resp.WriteAsync(bytes, 0, bytes.Length);
                    await resp.FlushAsync();
                }
                else
                {
                  
                    // Look in the file system
                    try
                    {
                        // A bare "/" maps to index.html.
                        if (path.Equals("/")){
                            path = "/index.html";
                        }   

                        // URL paths map to package paths under "html": "/css/a.css" becomes
                        // "html\css\a.css".
                        String filePath = "html" + path.Replace('/', '\\');
                       
                        Dictionary<String, string> parameter = new Dictionary<string, string>();
                        if (filePath.Contains("?"))
                        {
                            string pars = filePath.Substring(filePath.IndexOf("?")+1);
                            filePath = filePath.Substring(0, filePath.IndexOf("?"));

                            // Query pairs are split on '&' and '=', and only "%20" is decoded. A
                            // key without '=' maps to "". A repeated key makes Dictionary.Add
                            // throw ArgumentException, which isn't caught here: the finally still
                            // flushes, and the caller's catch ends the request.
                            string[] par = pars.Split(new char[] { '&' });
                            foreach (String p in par)
                            {
                                 string[] p2 = p.Split(new char[] { '=' });
                                 
                                 parameter.Add(p2[0], p2.Length > 1 ? p2[1].Replace("%20"," ") : "");
                               
                            }
                        }

                        string fileName = Path.GetFileName(filePath);

                        // These events fire on the request itself, whatever happens later when the
                        // page is served.
                        if (fileName.Equals("EndTransfer.html"))
                        {
                            if (NewFile != null)
                                NewFile(this);
                        }

                        if (fileName.Equals("UploadComplete.html"))
                        {
                            {
                                if (UploadComplete != null)
                                    UploadComplete(this);
                            }
                        }

                        if (fileName.IndexOf("?") != -1)
                        {
                            fileName = fileName.Substring(0, fileName.IndexOf("?"));
                        }
                        
                        // url rewrite and custom page load cases - if rewrite successfull stop request to avoid page loading
                       
                        if (customPageInterface != null)
                            customPageInterface.server = this;

                        // A true result means the hook has written the response itself, so nothing
                        // more is sent apart from the flush in finally.
                        if (customPageInterface != null && (await customPageInterface.rewrite(resp, filePath, parameter, values)))
                            return;
                        
                        // Only the bare file name is compared, so "/a/x.html" and "/b/x.html" find
                        // the same entry.
                        HttpServerPage page = pagesMap.Where(x => x.pagePath == fileName).FirstOrDefault();
                        
                        if (page != null)
                        {
                            // general page handler
                            if (page.pageClass == null)
                            {
                                await sendPage(resp, filePath, true);
                                return;
                            }

                            // Logout removes this address from the authorized list and redirects
                            // to the page path exactly as stored in pagesMap.
                            if (page.pageClass.isLogoutPage())
                            {
                                Util.authorizedIp.Remove(address);
                                String header = Util.getRedirectHeader(page.pagePath);
                                byte[] bytes = Encoding.UTF8.GetBytes(header);
                                await resp.WriteAsync(bytes, 0, bytes.Length);
                                return;
                            }

                            // Any posted "password" field equal to the fixed value authorizes the
                            // address and redirects to "/" plus defaultpage.pagePath. Otherwise
                            // the login page is rendered again through loadPage.
                            if (page.pageClass.isLoginPage())
                            {
                                bool authorized = false;
                                if (values.Count > 0)
                                {
                                    foreach (var value in values)
                                    {
                                        if (value.name.Equals("password"))
                                        {
                                            string password = "000";
                                            if (value.value.Equals(password))
                                            {
                                                authorized = true;
                                                Util.authorizedIp.Add(address);
                                            }
                                        }
                                    }
                                }

                                if (authorized)
                                {
                                    String header = Util.getRedirectHeader("/"+defaultpage.pagePath);
                                    byte[] bytes = Encoding.UTF8.GetBytes(header);
                                    await resp.WriteAsync(bytes, 0, bytes.Length);
                                    return;
                                }
                                await loadPage(path, filePath, page.pageClass, resp, parameter, values);
                            }
                            else
                                // custom handler and finalized page
                                await loadPage(path, filePath, page.pageClass, resp, parameter, values);
                         }
                         else
                         {
                             
                             // Paths not in pagesMap are served straight from the package.
                             await sendPage(resp, filePath, true);
                         }
                    }
                    catch (FileNotFoundException)
                    {
                        // Reached when the package file doesn't exist; answers with an empty 404
                        // and closes.
                        byte[] notFound = Encoding.UTF8.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length:0\r\nConnection: close\r\n\r\n");
                        await resp.WriteAsync(notFound, 0, notFound.Length);
                    }
                    finally
                    {
                        // Flush
                        await resp.FlushAsync();
                    }
                }
            }
            
        }

        

        /// <summary>
        /// Gives the page object the server, response stream and path, then calls init. A false
        /// result means the page has answered by itself, and nothing more is written. Otherwise the
        /// header, page and footer templates are rendered and concatenated. With a null page the
        /// body is empty. The result is always true.
        /// </summary>
        public async Task<Boolean> loadPage(String path, String filePath, PageInterface pi, Stream resp, Dictionary<String, string> parameters, List<PostParameter> values)
        {
            if (pi != null)
            {
                pi.httpServer = this;
                pi.resp = resp;
                pi.path = path;
            }
            if (pi != null && !await pi.init(parameters,values))
            {
                return true;
            }
            
            string res = "";
                  
            // render page
            if (pi!=null){
                res = await pi.renderHeader(await readPackageFile("html\\header.html"), parameters, values)
                    + await pi.render(filePath, await readPackageFile(filePath), parameters,values)
                    + await pi.renderFooter(await readPackageFile("html\\footer.html"), parameters, values);
            }
                              
            string mime = Util.getContentType(filePath);
            string tmp = "HTTP/1.1 200 OK\r\nContent-Length: {0}\r\n" + mime +  "Connection: close\r\n\r\n";
            // Content-Length counts UTF-8 bytes, not chars: "é" is one char but two bytes.
            string Header = String.Format(tmp, Encoding.UTF8.GetByteCount(res));

            byte[] bPage = Encoding.UTF8.GetBytes(Header + res);
                       
            await resp.WriteAsync(bPage, 0, bPage.Length);

            return true;
        }


        

        /// <summary>
        /// Reads a whole package file as text. A missing file raises FileNotFoundException, which
        /// WriteResponseAsync answers with a 404.
        /// </summary>
        private static async Task<string> readPackageFile(String filePath)
        {
            using (StreamReader reader = new StreamReader(await Windows.ApplicationModel.Package.Current.InstalledLocation.OpenStreamForReadAsync(filePath)))
            {
                return await reader.ReadToEndAsync();
            }
        }

        /// <summary>
        /// Streams a package file. For ".html", header.html is sent before it and footer.html after
        /// it. Both are opened twice, first to add their sizes to Content-Length and then to copy
        /// them. Example: a 1000-byte page with a 300-byte header and a 200-byte footer gives
        /// Content-Length 1500.
        /// </summary>
        private async Task sendPage(Stream resp, String filePath, bool addHeaderFooter)
        {
            Stream inputStream = await Windows.ApplicationModel.Package.Current.InstalledLocation.OpenStreamForReadAsync(filePath);
            try
            {
                String mimeType = Util.getContentType(filePath);
                long contentLen = 0;
                if (addHeaderFooter && Path.GetExtension(filePath).Equals(".html"))
                {
                    Stream inputStreamH = await Windows.ApplicationModel.Package.Current.InstalledLocation.OpenStreamForReadAsync("html\\header.html");
                    try
                    {
                        contentLen += inputStreamH.Length;
                    }finally{
                        if (inputStreamH != null) inputStreamH.Dispose();
                    }
                }
                if (addHeaderFooter && Path.GetExtension(filePath).Equals(".html"))
                {
                    Stream inputStreamF = await Windows.ApplicationModel.Package.Current.InstalledLocation.OpenStreamForReadAsync("html\\footer.html");
                    try
                    {
                        contentLen += inputStreamF.Length;
                    }
                    finally
                    {
                        if (inputStreamF != null) inputStreamF.Dispose();
                    }
                }

                // Last-Modified comes from Util.lastModified, formatted in the invariant culture
                // with "GMT" appended right after the seconds.
                string Header = "HTTP/1.1 200 OK\r\n" +
                                "Last-Modified: " + Util.lastModified.ToString("ddd, dd MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "GMT" + "\r\n" +
                                "Content-Length: {0}\r\n" +
                                mimeType +
                                "Connection: close\r\n\r\n";

                string Buffer = String.Format(Header, inputStream.Length+contentLen);
                byte[] bBuffer = Encoding.UTF8.GetBytes(Buffer);
                await resp.WriteAsync(bBuffer, 0, bBuffer.Length);

                if (Path.GetExtension(filePath).Equals(".html"))
                {
                    Stream inputStreamH = await Windows.ApplicationModel.Package.Current.InstalledLocation.OpenStreamForReadAsync("html\\header.html");
                    try
                    {
                        await inputStreamH.CopyToAsync(resp);
                    }finally{
                        if (inputStreamH != null) inputStreamH.Dispose();
                    }
                }
                    await inputStream.CopyToAsync(resp);
                if (Path.GetExtension(filePath).Equals(".html"))
                {
                    Stream inputStreamF = await Windows.ApplicationModel.Package.Current.InstalledLocation.OpenStreamForReadAsync("html\\footer.html");
                    try
                    {
                        await inputStreamF.CopyToAsync(resp);
                    }
                    finally
                    {
                        if (inputStreamF != null) inputStreamF.Dispose();
                    }
                }
            }
            finally
            {
                // The page stream is released even when writing to the client fails.
                if (inputStream != null) inputStream.Dispose();
            }
          
        }

        /// <summary>
        /// Sends a file from an absolute file-system path as an attachment. Only "%5C" is decoded,
        /// so "C:%5CData%5Cx.mp3" becomes "C:\Data\x.mp3". Any error is discarded, and if it
        /// happens before the header is written nothing is sent. The result is always true.
        /// </summary>
        public async Task<Boolean> downloadFile(Stream resp, String filePath)
        {
            try
            {
                filePath = filePath.Replace("%5C", "\\");

                StorageFile fi1 = await StorageFile.GetFileFromPathAsync(filePath);

                using (Stream st1 = await fi1.OpenStreamForReadAsync())
                {
                    String mimeType = Util.getContentType(filePath);

                    string Header = "HTTP/1.1 200 OK\r\n";

                    String ext = Path.GetExtension(filePath);
                    Header = Header +
                        "Content-Length: " + (st1.Length) + "\r\n" +
                        mimeType +
                        "Content-Disposition: attachment; filename=" + Path.GetFileName(filePath) + "\r\n";

                    // ".mp4" and ".mp3" downloads carry no-cache headers; every other type carries
                    // the same Last-Modified value that sendPage uses.
                    if (!ext.Equals(".mp4") && !ext.Equals(".mp3")){
                        Header += "Last-Modified: " + Util.lastModified.ToString("ddd, dd MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "GMT" + "\r\n";
                    }else {
                        Header += "Cache-Control: no-cache, no-store, must-revalidate\r\nPragma: no-cache\r\nExpires: 0\r\n";
                    }

                    Header += "Connection: close\r\n\r\n";

                    byte[] bHeader = Encoding.UTF8.GetBytes(Header);


                    await resp.WriteAsync(bHeader, 0, bHeader.Length);

                    await st1.CopyToAsync(resp);
                }
            }catch
            {

            }
            return true;
        }

    }
}

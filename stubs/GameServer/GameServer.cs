// A plain stand-in for the game's web server, which these machines lack: it serves a2b.php and
// nothing else, for one village at (0|0) (id 320801), so that TRTools can preview and send a
// reinforcement against it. Start: mono stubs/GameServer/bin/Debug/net48/GameServer.exe [port]
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace GameServer
{
    static class Program
    {
        const int VillageID = 320801;
        static readonly Random Rnd = new Random();
        static string lastKey = null;

        static void Main(string[] args)
        {
            string prefix = "http://localhost:" + (args.Length > 0 ? args[0] : "8080") + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine(prefix);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                string page;
                if (ctx.Request.HttpMethod == "POST" && ctx.Request.Url.AbsolutePath == "/a2b.php")
                {
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    NameValueCollection f = HttpUtility.ParseQueryString(body);
                    page = f["b"] != null ? Preview(f) : Confirm(f);
                }
                else
                {
                    ctx.Response.StatusCode = 404;
                    page = "not found";
                }
                byte[] bytes = Encoding.UTF8.GetBytes("<html><body>" + page + "</body></html>");
                ctx.Response.ContentType = "text/html; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        static int Number(NameValueCollection f, string name)
        {
            int n;
            return int.TryParse(f[name], out n) ? n : 0;
        }

        static bool AnyTroops(NameValueCollection f)
        {
            for (int i = 1; i <= 11; i++)
                if (Number(f, "t" + i) > 0) return true;
            return false;
        }

        /// <summary>Distance from (0|0) to (x|y) at 6 fields an hour.</summary>
        static TimeSpan Travel(int x, int y)
        {
            return TimeSpan.FromSeconds(Math.Round(Math.Sqrt(x * x + y * y) / 6 * 3600));
        }

        static string Hidden(string name, object value)
        {
            return "<input type=\"hidden\" name=\"" + name + "\" value=\"" + value + "\">";
        }

        static string Preview(NameValueCollection f)
        {
            if (!AnyTroops(f)) return "No troops were chosen.";
            int x = Number(f, "x"), y = Number(f, "y");
            TimeSpan t = Travel(x, y);
            lastKey = Rnd.Next(100000, 1000000).ToString();
            return "<form method=\"post\" action=\"a2b.php\">" + Hidden("id", VillageID) + Hidden("a", lastKey)
                + Hidden("kid", (400 - y) * 801 + x + 401)
                + "<table><tr><td>到达 于 <span id=tp2>" + DateTime.Now.Add(t).ToString("HH:mm:ss") + "</span></td>"
                + string.Format("<td>需时 {0}:{1:00}:{2:00} &nbsp</td></tr></table></form>", (int)t.TotalHours, t.Minutes, t.Seconds);
        }

        static string Confirm(NameValueCollection f)
        {
            int kid = Number(f, "kid");
            string why = null;
            if (lastKey == null || f["a"] != lastKey) why = "a is not the key of the last preview, or it was used";
            else if (kid < 1 || kid > 801 * 801) why = "kid " + f["kid"] + " is not on the map";
            else if (!AnyTroops(f)) why = "no troops";
            if (why != null)
            {
                Console.WriteLine("refused: " + why);
                return "Refused: " + why;
            }
            int x = (kid - 1) % 801 - 400, y = 400 - (kid - 1) / 801;
            StringBuilder sb = new StringBuilder("sent c=" + f["c"] + " to (" + x + "|" + y + "):");
            for (int i = 1; i <= 11; i++)
                sb.Append(" t" + i + "=" + Number(f, "t" + i));
            sb.Append(", arrives " + DateTime.Now.Add(Travel(x, y)).ToString("HH:mm:ss"));
            lastKey = null;
            Console.WriteLine(sb.ToString());
            return "Sent: " + sb;
        }
    }
}

// Stands in for the device that mirrors the mechanism: prints each skill posted to /skills on
// 127.0.0.1 port 80 and answers 200.
using System;
using System.Net;

public static class Device
{
    public static void Main()
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:80/skills/");
        listener.Start();
        Console.WriteLine("Device listening on http://127.0.0.1:80/skills");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            Console.WriteLine(context.Request.HttpMethod + " skill=" + context.Request.QueryString["skill"]);
            context.Response.StatusCode = 200;
            context.Response.Close();
        }
    }
}

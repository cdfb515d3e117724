// Stand-in of the game's seed server (not the game's server): keeps the ten newest seeds, counts down to the
// next refresh every second and sends the seed list; speaks the mod's MyNetworkMessage over the stand-in's frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

public class SeedServer
{
    const short MessageID = 1000;
    readonly List<string> seeds;
    readonly List<NetworkStream> clients = new List<NetworkStream>();
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 7778);
    Timer countdown;
    int timerValue = 10;

    public SeedServer(IEnumerable<string> seeds)
    {
        this.seeds = seeds.Where(s => s.Trim() != "").Take(10).ToList();
    }

    public static void Main(string[] args)
    {
        var server = new SeedServer(File.ReadAllLines(args[0]));
        server.Start();
        Console.WriteLine("Seed server on 127.0.0.1:7778 with " + server.seeds.Count + " seeds");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        Task.Run(Accept);
        countdown = new Timer(_ => Tick(), null, 1000, 1000);
    }

    public void Stop()
    {
        countdown.Dispose();
        listener.Stop();
        lock (clients)
        {
            clients.ForEach(c => c.Close());
        }
    }

    async Task Accept()
    {
        try
        {
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                lock (clients)
                {
                    clients.Add(client.GetStream());
                }
                _ = Task.Run(() => Serve(client.GetStream()));
            }
        }
        catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
        {
        }
    }

    void Serve(NetworkStream stream)
    {
        try
        {
            for (NetworkMessage frame; (frame = NetworkMessage.ReadFrom(stream)) != null;)
            {
                MyNetworkMessage message = frame.ReadMessage<MyNetworkMessage>();
                if (message.message == "Hello server!" || message.SCSeed == "/R")
                {
                    SendList(stream);
                }
                else if (message.SCSeed != "")
                {
                    lock (clients)
                    {
                        seeds.Insert(0, message.SCSeed);
                        seeds.RemoveRange(10, Math.Max(0, seeds.Count - 10));
                    }
                    Console.WriteLine("Seed: " + message.SCSeed);
                }
            }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException)
        {
        }
        lock (clients)
        {
            clients.Remove(stream);
        }
    }

    // Every second: the countdown to every client; at 0 the seed list too.
    void Tick()
    {
        lock (clients)
        {
            timerValue = timerValue == 0 ? 10 : timerValue - 1;
            foreach (NetworkStream client in clients.ToList())
            {
                if (timerValue == 0)
                {
                    SendList(client);
                }
                else
                {
                    Send(client, "");
                }
            }
        }
    }

    void SendList(NetworkStream client)
    {
        lock (clients)
        {
            Send(client, "/R");
            seeds.ForEach(seed => Send(client, "Seed:" + seed));
        }
    }

    void Send(NetworkStream client, string text)
    {
        var writer = new NetworkWriter();
        writer.StartMessage(MessageID);
        new MyNetworkMessage { message = text, TimerValue = timerValue }.Serialize(writer);
        writer.FinishMessage();
        try
        {
            client.Write(writer.ToArray());
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException)
        {
        }
    }
}

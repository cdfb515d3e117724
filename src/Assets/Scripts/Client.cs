/*
 * Connects to one seed server over the Unity UNET NetworkClient, receives a list of seeds and a
 * countdown, and shows them on UI buttons and a timer field. Start calls CreateClient, which
 * registers the handlers and then connects. OnMessageReceived fills RecievedSeeds and PublicTimer,
 * and Update copies them into the UI each frame. Pressing a seed button passes that button's text
 * to PreCalculate, which builds from it. MyNetworkMessage is the single payload type used in both
 * directions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using ModTool.Interface;

public class Client : ModBehaviour
{
    NetworkClient client;

    int port = 7778;

    public string ip = "203.0.113.10";

    /// <summary>
    /// One custom message type, used for every send and for the receive handler, so server and
    /// client must agree on this id.
    /// </summary>
    short messageID = 1000;

    /// <summary>
    /// Filled by OnMessageReceived and cleared when a refresh marker arrives; Update shows it only
    /// once it holds exactly one entry per seed button.
    /// </summary>
    public List<string> RecievedSeeds = new List<string>();
    public string OutgoingSeed;
    public Text[] Seedbuttons;
    public InputField Rtimer;
    /// <summary>
    /// Countdown value taken from each received message; Update shows zero as the retrieving state.
    /// </summary>
    public int PublicTimer = 10;
    public PreCalculate m_PreCal;
    /// <summary>
    /// Set on connect and cleared on disconnect; while false, Update leaves the timer text alone,
    /// so the offline message stays visible.
    /// </summary>
    bool ConnectToServer = false;

    void Start()
    {
        CreateClient();
        Rtimer.text = "Connecting to server...";

    }

    /// <summary>
    /// Each ButtonN copies the text of Seedbuttons[N-1] into PreCalculate's seed input and then
    /// builds from it, so Seedbuttons needs at least ten entries for all ten to work.
    /// </summary>
    public void Button1()
    {
        m_PreCal.SeedInput = Seedbuttons[0].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button2()
    {
        m_PreCal.SeedInput = Seedbuttons[1].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button3()
    {
        m_PreCal.SeedInput = Seedbuttons[2].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button4()
    {
        m_PreCal.SeedInput = Seedbuttons[3].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button5()
    {
        m_PreCal.SeedInput = Seedbuttons[4].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button6()
    {
        m_PreCal.SeedInput = Seedbuttons[5].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button7()
    {
        m_PreCal.SeedInput = Seedbuttons[6].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button8()
    {
        m_PreCal.SeedInput = Seedbuttons[7].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button9()
    {
        m_PreCal.SeedInput = Seedbuttons[8].text;
        m_PreCal.CreateFromSeedV2();
    }
    public void Button10()
    {
        m_PreCal.SeedInput = Seedbuttons[9].text;
        m_PreCal.CreateFromSeedV2();
    }





    void CreateClient()
    {
        var connectionConfig = new ConnectionConfig();

        // Create reliable and unreliable channels
        connectionConfig.AddChannel(QosType.ReliableFragmented);
        connectionConfig.AddChannel(QosType.UnreliableFragmented);

        // Create client and connect to the server port
        client = new NetworkClient();
        // Channels are indexed in the order they were added: 0 is reliable fragmented and 1 is
        // unreliable fragmented. The second argument allows one connection.
        client.Configure(connectionConfig, 1);
        // Handlers are registered before Connect so that the connect callback is not missed.
        RegisterHandlers();
        client.Connect(ip, port);
    }

    void RegisterHandlers()
    {
        client.RegisterHandler(messageID, OnMessageReceived);
        client.RegisterHandler(MsgType.Connect, OnConnected);
        client.RegisterHandler(MsgType.Disconnect, OnDisconnected);
    }

    void Update()
    {
        // While seeds are still arriving the count differs, so the buttons keep their previous
        // texts until the list is full again.
        if (RecievedSeeds.Count == Seedbuttons.Length)
        {
            for (int i = 0; i < Seedbuttons.Length; i++)
            {
                Seedbuttons[i].text = RecievedSeeds[i];
            }
        }
        if (ConnectToServer)
        {
            if (PublicTimer == 0)
            {
                Rtimer.text = "RETRIEVING SEED LIST";
            }
            else
            {
                Rtimer.text = "Refreshing seed list in:" + PublicTimer;
            }
        }
    }

    void OnConnected(NetworkMessage message)
    {

        var messageToSend = new MyNetworkMessage();
        messageToSend.message = "Hello server!";
        // Enables the countdown display in Update.
        ConnectToServer = true;
        client.Send(messageID, messageToSend);
    }
    public void RefreshSeedList()
    {
        var messageToSend = new MyNetworkMessage();
        // "/R" asks the server to resend the seed list.
        messageToSend.SCSeed = "/R";
        client.Send(messageID, messageToSend);
    }
    public void SendSeed()
    {
        var messageToSend = new MyNetworkMessage();
        messageToSend.SCSeed = OutgoingSeed;
        client.Send(messageID, messageToSend);
    }

    //When Disconnected
    void OnDisconnected(NetworkMessage message)
    {
        Debug.Log("Server is offline");
        ConnectToServer = false;
        Rtimer.text = "Server is offline";
    }

    //Client Recieving Messages from Server
    void OnMessageReceived(NetworkMessage netMessage)
    {
        var message = netMessage.ReadMessage<MyNetworkMessage>();
        PublicTimer = message.TimerValue;
        // A message can carry both the clear marker and a seed; clearing comes first, so that seed
        // starts the new list.
        if (message.message.Contains("/R"))
        {
            RecievedSeeds.Clear();
        }


        if (message.message.Contains("Seed:"))
        {
            // Only the part after the first colon is kept, for example "Seed:abc" adds "abc", and
            // anything after a second colon is dropped.
            string[] SplitSeed = message.message.Split(':');
            RecievedSeeds.Add(SplitSeed[1]);
        }

    }
}

public class MyNetworkMessage : MessageBase
{
    public string message;
    public string SCSeed;
    public int TimerValue;
    public string RecentSeeds;

    /// <summary>
    /// Fields are written in a fixed order that Deserialize reads back the same way, so adding or
    /// reordering a field means changing both methods together.
    /// </summary>
    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(message);
        writer.Write(SCSeed);
        // The cast to uint and back to int keeps the value, and the packed form uses fewer bytes
        // for small timers.
        writer.WritePackedUInt32((uint)TimerValue);
        writer.Write(RecentSeeds);
    }

    public override void Deserialize(NetworkReader reader)
    {
        message = reader.ReadString();
        SCSeed = reader.ReadString();
        TimerValue = (int)reader.ReadPackedUInt32();
        RecentSeeds = reader.ReadString();
    }
}

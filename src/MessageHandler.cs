/*
 * Turns the raw byte stream filled by the TCP server into method calls on this GameObject. A
 * background thread takes bytes one at a time from MsgQueue under MsgLock and feeds them to a
 * framing state machine, queuing each complete frame as UTF-8 JSON under jsonLock. Update then
 * takes one JSON string per frame and invokes the method it names with SendMessage.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;
using com.zalbevia.educationdepartment.audiocut;
using System;
/// <summary>
/// JSON shape of one command: func names the method to call, param is its single string argument.
/// </summary>
public class PyFunc
{
    public string func;
    public string param;
}
public class MessageHandler : MonoBehaviour
{
    public static MessageHandler Instance
    {
        get
        {
            return instance;
        }
    }
    public static Queue<byte> MsgQueue
    {
        get
        {
            return msgQueue;
        }
    }
    public static object MsgLock
    {
        get
        {
            return msgLock;
        }
    }

    private static MessageHandler instance;
    private static object msgLock = new object();
    private static Queue<byte> msgQueue = new Queue<byte>();
    private static bool msgStart = false;
    /// <summary>
    /// Parser state, position and frame length persist across bytes, so a frame may arrive split
    /// over many receives.
    /// </summary>
    private static ParseState state = ParseState.IDLE;
    private static int pos = 0;

    private byte[] len = new byte[4];
    private static int msgLen;
    private byte[] payload;

    private static Queue<string> jsonQueue = new Queue<string>();
    private static object jsonLock = new object();
    public static bool sendEnd = false;
    /// <summary>
    /// Volatile so the decode thread sees OnDestroy clear it and leaves its loop.
    /// </summary>
    private volatile bool decoding = true;

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        Thread thread = new Thread(new ThreadStart(MessageDecodeThread));
        thread.Start();
    }

    private void OnDestroy()
    {
        decoding = false;
    }

    // Update is called once per frame
    private void Update()
    {
        if (jsonQueue.Count > 0)
        {
            lock (jsonLock)
            {
                var json = jsonQueue.Dequeue();
                try
                {
                    var func = JsonConvert.DeserializeObject<PyFunc>(json);
                    Debug.Log("Dequeue:"+json.Length);
                    // SendMessage calls the named method on every MonoBehaviour of this GameObject
                    // with param as argument.
                    SendMessage(func.func, func.param);
                    Debug.Log(String.Format("func:{0},param:{1}",func.func,func.param));
                    sendEnd = true;
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    void MessageDecodeThread()
    {
        Debug.Log("Message begin decode");
        while (decoding)
        {
            if (MsgQueue.Count > 0)
            {
                lock (MsgLock)
                {
                    // Bytes are parsed while MsgLock is held, so the server cannot enqueue during
                    // a parse step.
                    var result = MessageParse(MsgQueue.Dequeue());
                    if (result != null)
                    {
                        lock (jsonLock)
                        {
                            jsonQueue.Enqueue(result);
                        }
                    }
                }
            }
            else
            {
                Thread.Sleep(1);
            }
        }
    }


    //0xfe -》 start symbol
    string MessageParse(byte b)
    {
        // Frame layout: start byte 0xfe, a 4-byte length read with BitConverter in the machine's
        // byte order, then that many payload bytes. Returns the payload as a string on its last
        // byte, otherwise null.
        switch (state)
        {
            case ParseState.IDLE://空闲状态
                if (b == 0xfe)
                {
                    state = ParseState.GOT_STA;
                    pos = 0;
                }
                break;
            case ParseState.GOT_STA:
                Debug.Log(state);
                len[pos++] = b;
                if (pos == len.Length)
                {
                    state = ParseState.GOT_LEN;
                    pos = 0;
                    msgLen = System.BitConverter.ToInt32(len, 0);
                    Debug.Log("msgLen" + msgLen);
                    // A zero or negative length drops the frame and waits for the next start byte.
                    if (msgLen <= 0)
                    {
                        state = ParseState.IDLE;
                        break;
                    }
                    // The buffer starts at up to 4096 bytes and doubles as needed, capped at
                    // msgLen: for msgLen 10000 it grows 4096, 8192, 10000.
                    payload = new byte[Math.Min(msgLen, 4096)];

                }
                break;
            case ParseState.GOT_LEN:
                if (pos == payload.Length)
                {
                    Array.Resize(ref payload, (int)Math.Min(msgLen, payload.Length * 2L));
                }
                payload[pos++] = b;
                if (pos == msgLen)
                {
                    state = ParseState.IDLE;
                    return Encoding.UTF8.GetString(payload);
                }
                break;

            default:
                break;
        }
        return null;
    }
    public void LoadDancestep(string json)
    {
        FyloPlayer.Instance.LoadDancestep(json);
    }
    public void SetTotalTime()
    {
        if(FyloPlayer.dancestep.x==null)
        {
            return;
        }
        // The second dimension of x is indexed by frame; integer division by 30, e.g. 95 frames
        // gives 3.
        var timeTotal = FyloPlayer.dancestep.x.GetLength(1) / 30;
        FlightTimelineMatchModule.Instance.Init(timeTotal);
    }
    public void LanguageState(string type)
    {
        LanguageManager.Instance.LanguageState(type);
    }


}

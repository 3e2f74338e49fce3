/*
 * Listens for TCP clients on port 1702 on all interfaces and copies every received byte into
 * MessageHandler's shared queue for decoding. Each accept callback starts receiving from the new
 * client and then re-arms accepting, and each receive callback re-arms itself until the peer
 * closes.
 */
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class Server : MonoBehaviour
{
    private int port = 1702;
    TcpListener tcpListener;
    TcpClient tcpClient;
    byte[] recvBuf = new byte[52428800];

    void Start()
    {
        tcpListener = new TcpListener(IPAddress.Any, port);
        if (tcpListener != null)
        {
            tcpListener.Start();
            tcpListener.BeginAcceptTcpClient(AsyncAccept, null);
            Debug.Log("Fylo Server Start...");
        }
        else
            Debug.LogError("Fylo Server Listen Error!");
    }

    void OnDestroy()
    {
        if (tcpClient != null)
            tcpClient.Close();
        if (tcpListener != null)
            tcpListener.Stop();
    }

    void AsyncAccept(System.IAsyncResult ar)
    {
        // tcpClient keeps only the most recent client; OnDestroy closes that one and stops the
        // listener.
        tcpClient = tcpListener.EndAcceptTcpClient(ar);
        tcpClient.Client.ReceiveBufferSize = recvBuf.Length;
        tcpClient.Client.ReceiveTimeout = 1000;
        Debug.Log("client:" + tcpClient.Client.RemoteEndPoint);
        // Each client's receives go with its own socket and buffer, so a second client neither
        // takes over the first one's receives nor overwrites its bytes.
        byte[] clientBuf = new byte[recvBuf.Length];
        tcpClient.Client.BeginReceive(clientBuf, 0, clientBuf.Length, SocketFlags.None, AsyncReceive, (tcpClient.Client, clientBuf));
        tcpListener.BeginAcceptTcpClient(AsyncAccept, null);
    }

    void AsyncReceive(System.IAsyncResult ar)
    {
        var (socket, clientBuf) = ((Socket, byte[]))ar.AsyncState;
        int recvLen = socket.EndReceive(ar);
        // A zero-length receive means the peer closed the connection, so the socket is closed and
        // no new receive is started.
        if (recvLen > 0)
        {
            // Enqueued under MsgLock, the same lock the decode thread holds while it takes bytes.
            lock (MessageHandler.MsgLock)
            {
                for (int i = 0; i < recvLen; ++i)
                {
                    MessageHandler.MsgQueue.Enqueue(clientBuf[i]);
                }
            }
            socket.BeginReceive(clientBuf, 0, clientBuf.Length, SocketFlags.None, AsyncReceive, ar.AsyncState);
        }
        else
            socket.Close();
    }
}

/*
 * Connects to one TCP endpoint and exchanges length-prefixed messages, reporting failures through
 * Status instead of throwing. After BeginConnect succeeds, Receive() waits asynchronously for the
 * 4-byte header. Receive(int) then reads the body synchronously on that same callback thread,
 * hands the buffer to MessageFactory.ParseMessage and calls Receive() again for the next header.
 * Parsed messages wait in msgQueue until a caller takes them one at a time with ReceiveMessage.
 * Send serializes into a separate write buffer on the caller's thread, so reads and writes never
 * share bytes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class AsyncSocket
{
    /// <summary>
    /// The header value counts itself: a header of 12 means 4 header bytes plus 8 body bytes.
    /// </summary>
    const int HEAD_LENGTH = 4;

    Socket socket;
    IPAddress ip;
    int port;

    public enum NetStatus
    {
        Beginning,
        ConnectOK,
        ConnectError
    }

    /// <summary>
    /// A whole incoming message, header included, must fit in the 40960-byte read buffer, since
    /// header and body are both written into it from offset 0.
    /// </summary>
    DataBuffer _writeBuffer = new DataBuffer(new byte[40960]);
    DataBuffer _readBuffer = new DataBuffer(new byte[40960]);

    public AsyncSocket(IPAddress ip, int port)
    {
        this.ip = ip;
        this.port = port;
        socket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
    }

    void Receive()
    {
        try
        {
            if (!socket.Connected)
            {
                return;
            }
            // Asks for at most HEAD_LENGTH bytes at offset 0; fewer may arrive, and the callback
            // tops up the rest.
            socket.BeginReceive(_readBuffer.GetBuffer(), 0, HEAD_LENGTH, SocketFlags.None, (ar) =>
            {
                try
                {
                    //包头可能分几段到达，读满4个字节；0字节为对方已关闭
                    int got = socket.EndReceive(ar);
                    // Example: if only 1 byte arrives, ReceiveFull(1, 3) blocks until bytes 1 to 3
                    // are filled.
                    if (got == 0 || !ReceiveFull(got, HEAD_LENGTH - got))
                    {
                        Status = NetStatus.ConnectError;
                        return;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Status = NetStatus.ConnectError;
                    return;
                }
                _readBuffer.Seek(0);
                int length = _readBuffer.ReadInt();
                length -= HEAD_LENGTH;
                // A body longer than 40960 - 4 = 40956 bytes cannot fit after the header, so the
                // connection is marked failed and the loop stops.
                if (length > _readBuffer.GetBuffer().Length - HEAD_LENGTH)
                {
                    Debug.LogError("message length out of range: " + length);
                    Status = NetStatus.ConnectError;
                }
                else if (length >= 0)
                {
                    Receive(length);
                }
                else
                {
                    // A header value below 4 gives a negative body length, which is skipped by
                    // going straight to the next header.
                    Receive();
                }
            }, socket);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Status = NetStatus.ConnectError;
        }
    }

    void Receive(int length)
    {
        try
        {
            if (!socket.Connected)
            {
                return;
            }
            //大的包体可能分几段到达，读满length个字节
            if (!ReceiveFull(HEAD_LENGTH, length))
            {
                Status = NetStatus.ConnectError;
                return;
            }
            // Parsing starts at offset 0, so the parser sees the header as well as the body.
            _readBuffer.Seek(0);
            IMessage msg = MessageFactory.ParseMessage(_readBuffer);
            if (msg != null)
            {
                Debug.Log("msg, head_id=" + msg._header._id);
                msgQueue.Enqueue(msg);
            }
            // Calling Receive() re-arms the asynchronous header read; a null parse result drops
            // that message but the loop continues.
            Receive();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Status = NetStatus.ConnectError;
        }
    }

    //从offset起读满count个字节；对方已关闭时返回false
    bool ReceiveFull(int offset, int count)
    {
        // socket.Receive blocks until some bytes arrive, and the loop asks again for whatever is
        // still missing; a count of 0 returns true without reading.
        for (int got = 0, more; got < count; got += more)
        {
            if ((more = socket.Receive(_readBuffer.GetBuffer(), offset + got, count - got, SocketFlags.None)) == 0)
            {
                return false;
            }
        }
        return true;
    }

    public bool IsConnect
    {
        get
        {
            return socket.Connected;
        }
    }

    public void BeginConnect(Action connectCallback = null)
    {
        socket.BeginConnect(ip, port, (ar) =>
        {
            try
            {
                socket.EndConnect(ar);
                // Status is set and the receive loop started before connectCallback runs, and the
                // callback runs on the connect callback thread rather than the caller's.
                Status = NetStatus.ConnectOK;
                Receive();
                if (connectCallback != null)
                {
                    connectCallback();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Status = NetStatus.ConnectError;
            }
        }, socket);
    }

    public NetStatus Status { get; private set; }

    /// <summary>
    /// Filled from the receive callback thread and drained by ReceiveMessage on whichever thread
    /// polls it.
    /// </summary>
    SynchronizedQueue<IMessage> msgQueue = new SynchronizedQueue<IMessage>();

    public IMessage ReceiveMessage()
    {
        // Returns null when nothing is queued, so callers poll it.
        return msgQueue.Count > 0 ? msgQueue.Dequeue() : null;
    }

    public void Send(IMessage msg)
    {
        try
        {
            _writeBuffer.Seek(0);
            msg.WriteToBuffer(_writeBuffer);
            // Sends exactly the bytes just written, which Tell() counts from 0; a failure sets
            // ConnectError rather than throwing.
            socket.Send(_writeBuffer.GetBuffer(), _writeBuffer.Tell(), SocketFlags.None);
            Debug.Log("send");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Status = NetStatus.ConnectError;
        }
    }

    public void Close()
    {
        Debug.Log("close");
        socket.Close();
    }
}

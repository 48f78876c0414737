// Stand-in for pomelo-unityclient's Transporter: sends and receives Pomelo packages (type byte + 3-byte big-endian length + body) over TCP or UDP.
using System;
using System.Net.Sockets;
using System.Threading;

namespace Pomelo.DotNetClient
{
    public enum PackageType
    {
        PKG_HANDSHAKE = 1,
        PKG_HANDSHAKE_ACK = 2,
        PKG_HEARTBEAT = 3,
        PKG_DATA = 4,
        PKG_KICK = 5
    }

    /// <summary>
    /// Owns the receive thread. Whole packages go to onPackage on that thread; onClosed runs once
    /// when the socket ends. preReceive and preSend get raw byte counts (for traffic statistics).
    /// Over UDP each datagram carries whole packages.
    /// </summary>
    public class Transporter
    {
        public const int HeadLength = 4;

        public Action<int> preReceive;
        public Action<int> preSend;

        private readonly Socket _socket;
        private readonly bool _datagram;
        private readonly Action<PackageType, byte[]> _onPackage;
        private readonly Action _onClosed;
        private readonly object _sendLock = new object();
        private Thread _thread;
        private int _closed;

        internal Transporter(Socket socket, Action<PackageType, byte[]> onPackage, Action onClosed)
        {
            _socket = socket;
            _datagram = socket.SocketType == SocketType.Dgram;
            _onPackage = onPackage;
            _onClosed = onClosed;
        }

        internal void Start()
        {
            _thread = new Thread(ReceiveLoop);
            _thread.IsBackground = true;
            _thread.Name = "Pomelo receive";
            _thread.Start();
        }

        internal static byte[] Pack(PackageType type, byte[] body)
        {
            int length = body == null ? 0 : body.Length;
            byte[] package = new byte[HeadLength + length];
            package[0] = (byte)type;
            package[1] = (byte)((length >> 16) & 0xFF);
            package[2] = (byte)((length >> 8) & 0xFF);
            package[3] = (byte)(length & 0xFF);
            if (length > 0)
            {
                Buffer.BlockCopy(body, 0, package, HeadLength, length);
            }
            return package;
        }

        internal void Send(PackageType type, byte[] body)
        {
            byte[] package = Pack(type, body);
            if (preSend != null)
            {
                preSend(package.Length);
            }
            lock (_sendLock)
            {
                if (_closed != 0)
                {
                    return;
                }
                try
                {
                    int sent = 0;
                    while (sent < package.Length)
                    {
                        sent += _socket.Send(package, sent, package.Length - sent, SocketFlags.None);
                    }
                }
                catch (Exception)
                {
                    Close();
                }
            }
        }

        internal void Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0)
            {
                return;
            }
            try
            {
                if (!_datagram && _socket.Connected)
                {
                    _socket.Shutdown(SocketShutdown.Both);
                }
            }
            catch (Exception)
            {
            }
            _socket.Close();
            if (_onClosed != null)
            {
                _onClosed();
            }
        }

        internal bool IsClosed
        {
            get { return _closed != 0; }
        }

        private void ReceiveLoop()
        {
            byte[] buffer = new byte[64 * 1024];
            byte[] pending = new byte[0];
            try
            {
                while (_closed == 0)
                {
                    int n = _socket.Receive(buffer);
                    if (n <= 0 && !_datagram)
                    {
                        break;
                    }
                    if (preReceive != null)
                    {
                        preReceive(n);
                    }
                    if (_datagram)
                    {
                        // A datagram holds whole packages; a cut one at its end is dropped.
                        byte[] datagram = new byte[n];
                        Buffer.BlockCopy(buffer, 0, datagram, 0, n);
                        Dispatch(datagram);
                    }
                    else
                    {
                        byte[] joined = new byte[pending.Length + n];
                        Buffer.BlockCopy(pending, 0, joined, 0, pending.Length);
                        Buffer.BlockCopy(buffer, 0, joined, pending.Length, n);
                        pending = Dispatch(joined);
                    }
                }
            }
            catch (Exception)
            {
            }
            Close();
        }

        // Hands out every whole package in data and returns the bytes of an unfinished one.
        private byte[] Dispatch(byte[] data)
        {
            int offset = 0;
            while (data.Length - offset >= HeadLength)
            {
                int length = (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
                if (data.Length - offset - HeadLength < length)
                {
                    break;
                }
                byte[] body = new byte[length];
                Buffer.BlockCopy(data, offset + HeadLength, body, 0, length);
                PackageType type = (PackageType)data[offset];
                offset += HeadLength + length;
                _onPackage(type, body);
            }
            byte[] rest = new byte[data.Length - offset];
            Buffer.BlockCopy(data, offset, rest, 0, rest.Length);
            return rest;
        }
    }
}

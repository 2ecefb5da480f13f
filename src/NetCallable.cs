using System;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// Sends one NetRequest over TCP and reads the reply; Call runs on a worker thread and throws when
/// no reply comes. One connection per request. Request frame: code (Int16), flags (byte: 1 body
/// zipped, 2 zip the reply), body length (Int32), body (UTF-8). Reply frame: flags (byte: 1 zipped),
/// length (Int32), body. Integers little-endian, zipped bodies gzip.
/// </summary>
public class NetCallable
{
    private const int TIMEOUT = 15000;

    private NetRequest request_;

    public NetCallable(NetRequest request)
    {
        request_ = request;
    }

    public NetResponse Call()
    {
        using (TcpClient client = new TcpClient())
        {
            if (!client.ConnectAsync(request_.IP, request_.Port).Wait(TIMEOUT))
            {
                throw new TimeoutException("connect " + request_.IP + ":" + request_.Port);
            }
            client.SendTimeout = TIMEOUT;
            client.ReceiveTimeout = TIMEOUT;
            NetworkStream stream = client.GetStream();

            byte[] body = Encoding.UTF8.GetBytes(request_.Body ?? string.Empty);
            if (request_.IsRequestZip())
            {
                body = Zip(body);
            }
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(request_.Code);
            writer.Write((byte)((request_.IsRequestZip() ? 1 : 0) | (request_.IsResponseZip() ? 2 : 0)));
            writer.Write(body.Length);
            writer.Write(body);
            writer.Flush();

            BinaryReader reader = new BinaryReader(stream);
            bool isZip = (reader.ReadByte() & 1) != 0;
            int length = reader.ReadInt32();
            byte[] data = reader.ReadBytes(length);
            if (data.Length != length)
            {
                throw new EndOfStreamException("reply cut short");
            }
            if (isZip)
            {
                data = Unzip(data);
            }
            string reply = Encoding.UTF8.GetString(data);
            if (request_.IsDevelop())
            {
                Debug.Log("[NetCallable] " + request_.Code + " " + request_.Body + " -> " + reply);
            }
            return new NetResponse(reply);
        }
    }

    private static byte[] Zip(byte[] data)
    {
        MemoryStream output = new MemoryStream();
        using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
        {
            gzip.Write(data, 0, data.Length);
        }
        return output.ToArray();
    }

    private static byte[] Unzip(byte[] data)
    {
        MemoryStream output = new MemoryStream();
        using (GZipStream gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
        {
            gzip.CopyTo(output);
        }
        return output.ToArray();
    }
}

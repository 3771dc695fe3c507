// Stand-in for Unity's LAN networking messages (UnityEngine.Networking): message types, message base class and the
// byte writer/reader that messages really travel through.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class MsgType
    {
        public const short Connect = 32, Disconnect = 33, Error = 34;
    }

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;
        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            TMsg msg = new TMsg();
            msg.Deserialize(reader);
            return msg;
        }
    }

    public class NetworkWriter
    {
        readonly MemoryStream ms = new MemoryStream();
        readonly BinaryWriter w;
        public NetworkWriter() { w = new BinaryWriter(ms); }
        public byte[] ToArray() { w.Flush(); return ms.ToArray(); }
        public void Write(short v) { w.Write(v); }
        public void Write(ushort v) { w.Write(v); }
        public void Write(float v) { w.Write(v); }
        public void Write(bool v) { w.Write(v); }
        public void Write(string v)
        {
            byte[] b = Encoding.UTF8.GetBytes(v ?? "");
            // Strings up to 65535 bytes pass here and longer ones throw IOException; Unity's
            // writer throws IndexOutOfRangeException from 32 KB.
            if (b.Length > ushort.MaxValue) throw new IOException("NetworkWriter: string too long (" + b.Length + " bytes)");
            w.Write((ushort)b.Length); w.Write(b);
        }
        public void Write(Vector3 v) { Write(v.x); Write(v.y); Write(v.z); }
        public void Write(Quaternion v) { Write(v.x); Write(v.y); Write(v.z); Write(v.w); }
        // 7 bits a byte, high bit set while more bytes follow
        public void WritePackedUInt32(uint v)
        {
            // Low 7 bits go first, so 300 is written as 0xAC 0x02; Unity packs by ranges instead
            // (one byte up to 240), so these bytes match only this reader.
            for (; v >= 0x80; v >>= 7) w.Write((byte)(v | 0x80));
            w.Write((byte)v);
        }
    }

    public class NetworkReader
    {
        readonly BinaryReader r;
        public NetworkReader(byte[] buffer) { r = new BinaryReader(new MemoryStream(buffer)); }
        public short ReadInt16() { return r.ReadInt16(); }
        public ushort ReadUInt16() { return r.ReadUInt16(); }
        public float ReadSingle() { return r.ReadSingle(); }
        public bool ReadBoolean() { return r.ReadBoolean(); }
        public string ReadString()
        {
            int n = r.ReadUInt16();
            byte[] b = r.ReadBytes(n);
            if (b.Length < n) throw new EndOfStreamException("NetworkReader: string past the end of the message");
            return Encoding.UTF8.GetString(b);
        }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
        public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
        public uint ReadPackedUInt32()
        {
            uint v = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = r.ReadByte();
                v |= (uint)(b & 0x7F) << shift;
                if (b < 0x80 || shift >= 28) return v;
            }
        }
    }

    // A class rather than a namespace: the scripts name it as NetworkSystem.ErrorMessage under `using UnityEngine.Networking`.
    public static class NetworkSystem
    {
        public class ErrorMessage : MessageBase
        {
            public int errorCode;
            public override void Serialize(NetworkWriter writer) { writer.Write((ushort)errorCode); }
            public override void Deserialize(NetworkReader reader) { errorCode = reader.ReadUInt16(); }
        }
    }
}

// Stands in for FL.v1.Security.ByteArrEncryptDecrypt; no decoder here: bytes pass through unchanged
// (the settings keep bundle encryption off).
namespace FL.v1.Security
{
    public class ByteArrEncryptDecrypt
    {
        public byte[] EncryptBytes(byte[] bytes)
        {
            return bytes;
        }
    }
}

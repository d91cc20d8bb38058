namespace CloudStub
{
    /// <summary>
    /// One of a user's data keys: dataType 1 drive, 2 cloud photo; keyType 1 AES-128, 3 AES-256.
    /// </summary>
    public class StoredUserKey
    {
        public int DataType { get; set; }

        public int KeyType { get; set; }

        public string KeyUuid { get; set; }

        public byte[] Key { get; set; }
    }
}

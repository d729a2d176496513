using System;

namespace RalbeTia.Models
{
    // The messages of the TCP social server (URTCPClient) that are not data models. They carry no protobuf
    // attributes: Serializer numbers their members.

    // cmd 1: the token the center gave at sign-in
    public class LoginPacket
    {
        public Guid token { get; set; }
    }

    // the answer to cmd 1
    public class LoginResultProto
    {
        public bool success { get; set; }
    }

    // cmd 3: Owner asks Friend to be friends; cmd 10: send Friend a heart
    public class AddFriendRequest
    {
        public uint Owner { get; set; }
        public uint Friend { get; set; }
    }

    // cmd 4: accept the request of friend
    public class AcceptFriendRequest
    {
        public uint friend { get; set; }
    }

    // cmd 5: end the friendship with friend; pushed to the other side with owner = who ended it
    public class RemoveFriendRequest
    {
        public uint friend { get; set; }
        public uint owner { get; set; }
    }

    // cmd 201: a line of the user's log (extra = where, message = what)
    public class FriendMessage
    {
        public string extra { get; set; }
        public string message { get; set; }
    }

    // cmd 12, pushed: the outcome of a payment
    public class ChargeResult
    {
        public bool success { get; set; }
        // diamonds added
        public int charge { get; set; }
        public string message { get; set; }
        // paid, in cents
        public int price { get; set; }
    }
}

using System;
using CaltaTix.Legion.Network;
using CaltaTix.Legion.Quark;

namespace CaltaTix.Legion
{
    /// <summary>
    /// A chat message from the server, or a local one shown in the chat (user id 0).
    /// </summary>
    [Serializable]
    public class ChatMessage
    {
        public ChatMessage()
        {
        }

        public ChatMessage(string message, string username)
        {
            Message = message;
            Username = username;
        }

        [JsonFieldName(Name = "user_id")]
        public int UserId { get; private set; }

        [JsonFieldName(Name = "username")]
        public string Username { get; private set; }

        [JsonFieldName(Name = "message")]
        public string Message { get; private set; }

        [JsonFieldName(Name = "channel")]
        public ChatChannel Channel { get; private set; }

        /// <summary>
        /// The sender in the current room; throws when the sender is not in it.
        /// </summary>
        public QuarkRoomPlayer GetPlayer(RemoteTournament tournament)
        {
            return tournament.GetRoomPlayer(UserId);
        }

        /// <summary>
        /// The text with the angle brackets removed, so that it cannot carry rich-text tags.
        /// </summary>
        public string GetSafeMessage()
        {
            if (string.IsNullOrEmpty(Message))
            {
                return string.Empty;
            }
            return Message.Replace("<", string.Empty).Replace(">", string.Empty);
        }
    }
}

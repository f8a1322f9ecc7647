/*
 * Keeps one page of custom room summaries fetched from the server through a QuarkAccess.
 * RefreshRoomlist sets IsLoading, empties the list and sends a RoomList command with the page and
 * the room type. HandleCommand then fills the counts, the page and the list from the RoomList
 * reply and clears IsLoading, so the list and counts reflect the server only once IsLoading is
 * false again.
 */
using System.Collections.Generic;
using CaltaTix.Legion.Network;
using SimpleJSON;

namespace CaltaTix.Legion.Quark
{
    public class QuarkCustomRoomList
    {
        public QuarkCustomRoomList(QuarkAccess access)
        {
            _access = access;
            // Every ServerCommand raised by the access reaches HandleCommand, which ignores
            // message names other than RoomList.
            _access.ServerCommand += HandleCommand;
            _roomList = new List<QuarkRoomShort>();
            IsLoading = false;
        }

        private readonly QuarkAccess _access;
        private List<QuarkRoomShort> _roomList;

        public int CurrentPage { get; private set; }
        public int TotalRoomCount { get; private set; }
        public int PageRoomCount { get; private set; }
        public bool IsLoading { get; private set; }
        public float Timeout { get; set; }

        private void HandleCommand(string message, JSONNode body)
        {
            if (message == "RoomList")
            {
                var rooms = body["list"];
                TotalRoomCount = body["rooms_count"].AsInt;
                PageRoomCount = body["list_count"].AsInt;
                CurrentPage = body["page"].AsInt;

                // Replaces the list object instead of filling the old one, so a reference taken
                // from RoomList before this reply still points at the list that was cleared.
                _roomList = rooms.Deserialize<List<QuarkRoomShort>>();
                
                IsLoading = false;
            }
        }

        public List<QuarkRoomShort> RoomList
        {
            get
            {
                return _roomList;
            }
        }

        public void RefreshRoomlist(int page, QuarkRoomType roomType)
        {
            IsLoading = true;
            // Clears the current list in place, so RoomList reads as empty while the request is
            // pending.
            _roomList.Clear();
            // Setting current page
            _access.Send(QuarkRequest.Command("RoomList")
                .Parameter("Page", page)
                .Parameter("Room_type", (int) roomType));
        }

        public int TotalPages
        {
            get
            {
                // Returns 0 while PageRoomCount is 0, which is the case until
                // the first reply sets it. Example: 25 rooms at 10 per page gives 3 pages.
                if (PageRoomCount == 0)
                    return 0;
                var pages = TotalRoomCount/PageRoomCount;
                var rest = TotalRoomCount%PageRoomCount;
                if (rest > 0)
                    pages++;
                return pages;
            }
        }
    }
}

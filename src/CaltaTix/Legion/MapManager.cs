namespace CaltaTix.Legion
{
    using Dom;
    using Quark;
    using UnityEngine;

    /// <summary>
    /// The map and game mode of the Quark room the player is in, and whether the room is moving
    /// to another map (its Photon room is then left on purpose, not to go back to the main menu).
    /// </summary>
    public static class MapManager
    {
        /// <summary>
        /// The Model of the scene's LegionCoreHolder; null while there is none.
        /// </summary>
        private static Model CoreModel
        {
            get
            {
                LegionCoreHolder holder = Object.FindObjectOfType<LegionCoreHolder>();
                return holder != null ? holder.CoreModel : null;
            }
        }

        /// <summary>
        /// The map the room plays next once a round has reset, else the map the room was created
        /// with.
        /// </summary>
        public static Map CurrentMap
        {
            get
            {
                Model model = CoreModel;
                RemoteTournament tournament = model.QuarkTournament;
                int mapId = tournament.NextMapId != 0 ? tournament.NextMapId : tournament.Room.Params.MapId;
                return model.StaticGameData.GetMapTemplate(mapId);
            }
        }

        public static QuarkRoomType CurrentRoomType
        {
            get { return CoreModel.QuarkTournament.GameType; }
        }

        public static bool IsMapChanging
        {
            get
            {
                Model model = CoreModel;
                return model != null && model.QuarkTournament.IsRoomReady
                    && model.QuarkTournament.Status == QuarkRoomState.MapChange;
            }
        }
    }
}

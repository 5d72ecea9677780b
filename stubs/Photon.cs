// Stand-in for Photon PUN, which runs the game's rooms: this process is the room's master.
namespace Photon.Realtime { public class Player { public object TagObject; } }
namespace Photon.Pun { public static class PhotonNetwork { public static bool IsMasterClient => true; public static Realtime.Player[] PlayerList; } }

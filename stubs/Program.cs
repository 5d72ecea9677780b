// Stand-in for the game (see README.md).
using System;
using System.Linq;
using Alranix.TiedTogether;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

new GameObject("BepInEx_Manager").AddComponent<TiedTogether>();
// PUN only lets PlayerList be read, but here it is set directly from the arguments.
PhotonNetwork.PlayerList = args.Select(arg =>
{
    var character = new GameObject("Player");
    var point = arg.Split(':')[^1].Split(',').Select(float.Parse).ToArray();
    character.transform.position = new Vector3(point);
    if (arg.StartsWith("rb:")) character.AddComponent<Rigidbody>().drag = 5; // standing on the ground
    if (arg.StartsWith("cc:")) character.AddComponent<CharacterController>();
    return new Player { TagObject = character };
}).ToArray();
for (int frame = 0; frame < 100; frame++) Engine.Frame();
foreach (var player in PhotonNetwork.PlayerList)
    Console.WriteLine(((GameObject)player.TagObject).transform.position.ToString("0.0"));
var chain = Engine.live.OfType<LineRenderer>().First();
if (chain.enabled) Console.WriteLine(string.Join(" ", chain.points.Select(p => p.ToString("0.0"))));

/*
 * Keeps networked player characters chained in PlayerList order so that neighbours stay within the
 * configured link length, and draws the chain as a sagging line. Only the master client corrects
 * positions. Each link pulls both of its ends toward each other, either by moving the body or by
 * changing its Rigidbody velocity. Correction can run up to three times a frame, once from each
 * update callback that is switched on, and LateUpdate draws after its own pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;

namespace Alranix.TiedTogether;

public class TiedTogetherManager : MonoBehaviour
{
    private LineRenderer _line;

    private void Awake() => _line = gameObject.AddComponent<LineRenderer>();

    private void FixedUpdate()
    {
        if (TiedTogether.C_UseFixedUpdate.Value) KeepLinks(Time.fixedDeltaTime);
    }

    private void Update() => KeepLinks(Time.deltaTime);

    private void LateUpdate()
    {
        if (TiedTogether.C_UseLateUpdate.Value) KeepLinks(Time.deltaTime);
        DrawChain();
    }

    /// <summary>
    /// Players whose TagObject is not a GameObject, null included, are skipped, so the chain order
    /// is PlayerList order among the rest.
    /// </summary>
    private static List<GameObject> Characters() =>
        PhotonNetwork.PlayerList.Select(player => player.TagObject).OfType<GameObject>().ToList();

    private static void KeepLinks(float dt)
    {
        if (!PhotonNetwork.IsMasterClient || !TiedTogether.C_Enable.Value) return;
        var characters = Characters();
        // Each adjacent pair is one link, and fewer than two characters means no work. The second
        // call measures the distance after the first may already have moved a body.
        for (int i = 1; i < characters.Count; i++)
        {
            PullToward(characters[i - 1], characters[i], dt);
            PullToward(characters[i], characters[i - 1], dt);
        }
    }

    private static void PullToward(GameObject body, GameObject other, float dt)
    {
        Vector3 position = body.transform.position;
        float length = Vector3.Distance(position, other.transform.position), maxLength = TiedTogether.C_LinkLength.Value;
        if (length <= maxLength) return;
        Vector3 inward = (other.transform.position - position) / length;
        float excess = length - maxLength;
        var rigidbody = body.GetComponent<Rigidbody>();
        // Beyond the hard-clamp multiple the body jumps the whole excess, for example length 5
        // with max 3 moves it 2. A body without a Rigidbody moves only the PullHardness share of
        // the excess on each call.
        if (length > maxLength * TiedTogether.C_HardClampMultiplier.Value)
            Place(body, position + inward * excess);
        else if (rigidbody == null)
            Place(body, position + inward * (excess * TiedTogether.C_PullHardness.Value));
        else
        {
            Vector3 velocity = rigidbody.velocity;
            float outwardSpeed = -Vector3.Dot(velocity, inward);
            if (TiedTogether.C_BlockOutward.Value && outwardSpeed > 0) velocity += inward * outwardSpeed;
            // Inward speed below ReturnSpeed is raised by at most ReturnAccel·dt per call and is
            // never lowered. For example, with ReturnSpeed 4, inward speed 1, ReturnAccel 50 and
            // dt 0.02, the missing 3 is clamped to 1.
            float missing = TiedTogether.C_ReturnSpeed.Value - Vector3.Dot(velocity, inward);
            rigidbody.velocity = velocity + inward * Math.Clamp(missing, 0, TiedTogether.C_ReturnAccel.Value * dt);
        }
    }

    private static void Place(GameObject body, Vector3 position)
    {
        var controller = body.GetComponent<CharacterController>();
        if (controller == null || !controller.enabled) body.transform.position = position;
        else if (!TiedTogether.C_HardStopCC.Value) controller.Move(position - body.transform.position);
        else
        {
            // An enabled controller would put the body back where it was.
            controller.enabled = false;
            body.transform.position = position;
            controller.enabled = true;
        }
    }

    private void DrawChain()
    {
        var characters = Characters();
        _line.enabled = TiedTogether.C_Enable.Value && TiedTogether.C_DrawChain.Value && characters.Count > 1;
        if (!_line.enabled) return;
        int segments = Math.Max(1, TiedTogether.C_SamplesPerLink.Value);
        var points = new List<Vector3>();
        for (int i = 1; i < characters.Count; i++)
        {
            Vector3 start = characters[i - 1].transform.position, end = characters[i].transform.position;
            // Slack is 1 when the ends coincide and 0 at or beyond the link length, so a taut link
            // is drawn straight.
            float slack = Math.Clamp(1 - Vector3.Distance(start, end) / TiedTogether.C_LinkLength.Value, 0, 1);
            // Links share end points: each is drawn once.
            for (int s = i == 1 ? 0 : 1; s <= segments; s++)
            {
                // 4t(1-t) peaks at 1 at the midpoint, so with a sag amount of 2 and slack 0.5 the
                // middle of the link drops 1.
                float t = (float)s / segments, sag = TiedTogether.C_SagAmount.Value * slack * 4 * t * (1 - t);
                points.Add(Vector3.Lerp(start, end, t) + new Vector3(0, TiedTogether.C_LineYOffset.Value - sag, 0));
            }
        }
        _line.startWidth = _line.endWidth = TiedTogether.C_LineWidth.Value;
        _line.positionCount = points.Count;
        _line.SetPositions(points.ToArray());
    }
}

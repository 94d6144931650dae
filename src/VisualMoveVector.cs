/*
 * Shows a row of direction arrows ahead of the ship. OnSpawnShip places the row half the ship's
 * size plus an offset in front. Draw, called with the forward speed and turn input, lights a
 * number of arrows that grows with speed. It lays them on an arc whose radius shrinks as the
 * smoothed turn grows.
 */
using ExitGames.Client.Photon;
using System;
using UnityEngine;
using UnityEngine.UI;

public class VisualMoveVector : MonoBehaviour
{
    public Transform[] arrows;

    public int additionalOffsetFromShip = 30;
    public float distanceZ = 10;
    public float radiusMin = 10;

    protected float currentTurn;

    public void OnSpawnShip(ShipInventoryItem currentShip)
    {
        // For size 100 and an offset of 30, the row sits 80 units ahead.
        transform.localPosition = new Vector3(0, transform.localPosition.y, currentShip.CachedCharacteristics[CharacteristicsEnum.Size] / 2 + additionalOffsetFromShip);
    }

    public void Draw(float forwardSpeed, float turnSpeed)
    {
        forwardSpeed -= 0.005f;

        // Speeds within 0.1 of zero count as stopped, and no arrows show.
        if (Math.Abs(forwardSpeed) < 0.1f)
            forwardSpeed = 0;

        // Each frame closes 5·dt of the gap, which is about 8% at 60 fps.
        currentTurn = Mathf.Lerp(currentTurn, turnSpeed, Time.deltaTime * 5);

        float rad = radiusMin * 10;


        // With radiusMin 10, no turn gives a radius of 110 and a full turn gives 10.
        float visRad = radiusMin + (1.0f - Mathf.Abs(currentTurn))*rad;

        for (int i = 0; i < arrows.Length; i++)
        {
            // Arrow i lights when |speed|·count > i: 5 arrows at speed 0.5 light 3.
            bool act = Mathf.Abs(forwardSpeed) * arrows.Length > i;

            arrows[i].gameObject.SwitchActive(act);

            if (!act) continue;

            // Arrows sit on a circle of radius visRad, so none goes farther ahead than the radius; z is
            // the sideways drift at distance x.
            float x = Mathf.Min(0.3f + i * distanceZ, visRad);
            float z = Mathf.Abs(turnSpeed)<0.01 ? 0 : visRad - Mathf.Sqrt(visRad * visRad - x * x);

            float ang = Mathf.Abs(turnSpeed) < 0.01 ? 0 : Mathf.Asin(x / visRad) * Mathf.Rad2Deg * Mathf.Sign(turnSpeed);

            // When reversing, the arrows turn around to point backward.
            ang += forwardSpeed>0? 0:180;

            Quaternion rot = Quaternion.Euler(arrows[i].transform.localEulerAngles.x, arrows[i].transform.localEulerAngles.y, ang);

            // The forward distance goes on local y and the sideways drift on x.
            Vector3 startPos = new Vector3(z * Mathf.Sign(turnSpeed), x);

            arrows[i].transform.localPosition =  startPos;
            arrows[i].transform.localRotation = rot;
        }
    }
}

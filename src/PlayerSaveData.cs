/*
 * Plain record of one player's team, ship, pose, health, score counts and spectator flag.
 */
using UnityEngine;

public class PlayerSaveData
{
  public int team;
  public string shipId;
  public Vector3 position;
  public Quaternion rotation;
  public int currentHp;
  public int kills;
  public int deaths;
  public int assists;
  public int GGcount;
  public bool isSpectator;
}

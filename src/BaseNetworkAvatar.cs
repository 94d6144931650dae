/*
 * Abstract base for a player avatar on an object with a PhotonView. It exposes the transform as
 * recoverable Position and Rotation properties and exchanges state on each Photon serialization
 * pass. The owner writes its position, yaw, aim direction and clock. Remote copies store these in
 * the network fields, and ForceNetworkUpdate applies them to the transform.
 */
using UnityEngine;
using Bralavik;

[RecoveryClass, RequireComponent(typeof(PhotonView))]
public abstract class BaseNetworkAvatar : RecoveryClass {
	protected double lastSendTime;
	protected double lastReceiveTime;

	protected bool isLocal;

	protected Vector3 networkPosition;
	protected float networkRotation;
    
	protected abstract void NetworkBehavior();

    public abstract void ResetControl();

	public abstract void Reset();

	public abstract void Die();

	#region Properties
	public Vector3 Direction { get; protected set; }

	[RecoveryVariable]
	public Vector3 Position { get { return transform.position; } set { transform.position = value; } }

	[RecoveryVariable]
	public Quaternion Rotation { get { return transform.rotation; } set { transform.rotation = value; } }
	#endregion

	protected override void Awake() {
		base.Awake();

		// Ownership is read once here, so isLocal does not follow a later change of PhotonView
		// owner.
		isLocal = photonView.isMine;
	}

	protected virtual void LocalBehavior() {
		Direction = Camera.main.transform.forward;
	}
    public virtual void ForceNetworkUpdate() {
		// Only yaw is rebuilt, so pitch and roll of the remote transform are reset to zero.
		transform.SetPositionAndRotation(networkPosition, Quaternion.Euler(0, networkRotation, 0));
	}

    public abstract GameObject Spawn(InventoryInfoItem shipInfo);

    public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if(stream.isWriting) {
			stream.SendNext(transform.position);
			// Only the Y Euler angle is sent, as a float; the other rotation axes are never
			// transmitted.
			stream.SendNext(transform.rotation.eulerAngles.y);
			stream.SendNext(Direction);
			stream.SendNext(PhotonNetwork.time);
		} else {
			// Reads must keep the exact order and types of the writes above (Vector3, float,
			// Vector3, double), or the casts fail.
			networkPosition = (Vector3)stream.ReceiveNext();
			networkRotation = (float)stream.ReceiveNext();
			Direction = (Vector3)stream.ReceiveNext();

			lastReceiveTime = PhotonNetwork.time;
			// lastReceiveTime is the local clock and lastSendTime the sender's, so their
			// difference approximates transit delay.
			lastSendTime = (double)stream.ReceiveNext();
		}
	}
}

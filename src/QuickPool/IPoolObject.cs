/// <summary>
/// Components of pooled objects that implement this are told when their object leaves and
/// returns to its pool. Global on purpose: the bullets implement it without using QuickPool.
/// </summary>
public interface IPoolObject
{
	void OnSpawn();

	void OnDespawn();
}

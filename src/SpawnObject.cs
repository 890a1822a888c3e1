using UnityEngine;

/// <summary>
/// On a hazard that throws: puts its Spawn prefab under it, and the thrown object, initialized with
/// the same param, flies to the other part of the pair (Enemy.MoveToEnemy).
/// </summary>
public class SpawnObject : MonoBehaviour
{
    public void CreateSpawnObject(JsonClasses.EnemyParam enemyParam, GameObject monster)
    {
        GameObject spawn = (GameObject)Instantiate(Resources.Load(enemyParam.Spawn), monster.transform);
        // Named by its ID, as the other hazards are, so a death by it is told by its name (Deads).
        spawn.name = enemyParam.ID;
        Enemy enemy = spawn.GetComponent<Enemy>();
        if (enemy != null)
            enemy.Initialize(enemyParam);
    }
}

/*
 * Spawns waves of enemies as children of this object whenever it has no children left, raising the
 * level by one each wave. Every fifth level adds bosses, and the number of regular enemies is
 * worked out from the level.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class EnemySpawn : MonoBehaviour {

    public GameObject enemyPrefab;
    public GameObject bossPrefab;
    /// <summary>
    /// Blocks a second wave during the 1 s wait, when the child count is still zero.
    /// </summary>
    private bool bSpawn = false;
    private int level = 0;
	
	// Update is called once per frame
	public virtual void Update () {
	
	    if (transform.GetChildCount() == 0 && bSpawn == false)
        {
            level += 1;   
            StartCoroutine(SpawnEnemies());
        }
	}

    public virtual IEnumerator SpawnEnemies()
    {
        bSpawn = true;
        yield return new WaitForSeconds(1.0f);

        // Off the fifth levels, the wave size is level % 5, so level 3 spawns 3 enemies and level
        // 21 spawns 1.
        int count = level % 5;
        if (count == 0)
        {
            GameObject boss = Instantiate(bossPrefab) as GameObject;
            boss.transform.parent = transform;


            Vector3 rotEuler = Vector3.zero;
            Quaternion rotQuat = boss.transform.localRotation;
            rotQuat.eulerAngles = rotEuler;
            boss.transform.localRotation = rotQuat;

            boss.transform.position = new Vector3(Random.Range(150, 180), Random.Range(-200, 200), Random.Range(-200, 200));
            boss.SendMessage("SetLevel", level);

            // On boss levels the escort count grows with the level: level 5 gives the boss only,
            // level 10 gives 1 enemy, level 20 gives 3.
            if (level > 5)
                count = 1;

            if (level > 10)
                count = 2;

            if (level > 15)
                count = 3;

            // Above 20, boss levels get a second boss set to level - 20 and the escort count goes
            // back to 0. It rises again above 30, so level 25 gives two bosses and level 35 gives
            // two bosses and 1 enemy.
            if (level > 20)
            {
                count = 0;
                boss = Instantiate(bossPrefab) as GameObject;
                boss.transform.parent = transform;

                rotEuler = Vector3.zero;
                rotQuat = boss.transform.localRotation;
                rotQuat.eulerAngles = rotEuler;
                boss.transform.localRotation = rotQuat;

                boss.transform.position = new Vector3(Random.Range(150, 180), Random.Range(-200, 200), Random.Range(-200, 200));
                boss.SendMessage("SetLevel", level - 20);
            }


            if (level > 30)
                count = 1;

            if (level > 40)
                count = 2;

            if (level > 50)
                count = 3;
        }

        for (int i = 0; i < count; ++i)
        {       
            GameObject enemy = Instantiate(enemyPrefab) as GameObject;
            enemy.transform.parent = transform;

            Vector3 rotEuler = Vector3.zero;
            Quaternion rotQuat = enemy.transform.localRotation;
            rotQuat.eulerAngles = rotEuler;
            enemy.transform.localRotation = rotQuat;
                  
            // Integer ranges place spawns at x from 150 to 179 and at y and z from -200 to 199.
            enemy.transform.position = new Vector3(Random.Range(150, 180), Random.Range(-200, 200), Random.Range(-200, 200));
            enemy.SendMessage("SetLevel", level);
        }

        bSpawn = false;
    }
}

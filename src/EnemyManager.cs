/*
 * Spawner singleton. Awake loads the enemy list and the floor-based spawn intervals from JSON in
 * Resources and collects the parents tagged FallingEnemy. FixedUpdate counts down a random
 * interval, spawns a random eligible enemy under a random parent, and draws the remaining time on
 * the GameUI progress bar. The timer is held while the game is over or the tutorial is unfinished.
 * Guard mode shortens the intervals, and the pair flag diverts one spawn into a two-object spawn.
 * The public CreateEnemy overload spawns a chosen entry directly.
 */
using UnityEngine;
using JsonClasses;
using System.Collections;

public class EnemyManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; a later instance destroys its own GameObject.
    /// </summary>
    public static EnemyManager Instance { get; private set; }

    /// <summary>
    /// Time.time of the last spawn, or of the last frame the timer was held; the next spawn is due
    /// at time plus nextTime.
    /// </summary>
    private float time;
    private Enemys fallingEnemys;
    private EnemyPeriodicity enemyPeriodicity;
    GameObject[] parentsVertical;
    /// <summary>
    /// Seconds between spawns; 0 means not yet chosen, and FixedUpdate then draws one from
    /// GetNexTime.
    /// </summary>
    private float nextTime = 0;

    // Use this for initialization
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        // Both JSON files must exist under Resources/JsonData; the parsed data is reused for every
        // spawn.
        InitializeEnemyData();
        InitializeEnemyPeriodicityData();
        // Collected once; the pair spawn uses the first two entries, so it needs at least two
        // tagged parents.
        parentsVertical = GameObject.FindGameObjectsWithTag("FallingEnemy");
        time = Time.time;
    }

    public void ClearEnemys()
    {
        // Destroy is deferred to the end of the frame, so childCount stays stable while the loop
        // walks the children.
        for (int i = 0; i < parentsVertical.Length; i++)
        {
            for (int j = 0; j < parentsVertical[i].transform.childCount; j++)
            {
                Destroy(parentsVertical[i].transform.GetChild(j).gameObject);
            }
        }
    }

    private void InitializeEnemyData()
    {
        var json = Resources.Load<TextAsset>("JsonData/FallingEnemys");
        fallingEnemys = JsonUtility.FromJson<Enemys>(json.text);
        if (fallingEnemys == null)
        {
            Utils.LOG_ERROR("Enemys data is empty");
        }
    }

    private void InitializeEnemyPeriodicityData()
    {
        var json = Resources.Load<TextAsset>("JsonData/FallingEnemyPeriodicity");
        enemyPeriodicity = JsonUtility.FromJson<EnemyPeriodicity>(json.text);
        if (enemyPeriodicity == null)
        {
            Utils.LOG_ERROR("EnemyPeriodicity data is empty");
        }
    }

    float GetNexTime()
    {
        // Floors climbed this run; for example, MaxGeneratedFloor 25 and FirstFloor 5 give 20.
        int floor = GameConstants.MaxGeneratedFloor - GameConstants.FirstFloor;

        foreach (var item in enemyPeriodicity.enemyPeriodicity)
        {
            // The first entry whose inclusive floor range contains the value wins, so list order
            // matters when ranges overlap.
            if (item.Floor_Min <= floor && item.Floor_Max >= floor)
            {
                return Utils.RandomRange(item.Time_Min, item.Time_Max);
            }
        }

        // Used when no range matches.
        return Utils.RandomRange(1.58f, 2.83f);
    }

    void FixedUpdate()
    {

        if (GameConstants.isGameOver || !GameConstants.Tutorial.isComplete)
        {
            // Holding time at the current frame stops the countdown; it restarts in full once play
            // resumes.
            time = Time.time;
            return;
        }

        if (nextTime == 0)
        {
            nextTime = GetNexTime();
        }


        // For example, with time 10 and nextTime 2, the spawn happens on the first physics step at
        // or after 12 seconds.
        if (Time.time >= time + nextTime)
        {
            // Reset before spawning so a fresh interval is drawn next step, unless the pair spawn
            // or the guard branch below sets one.
            nextTime = 0;
            time = Time.time;
            CreateEnemy();
            if (GameUI.Instance != null)
            {
                // The bar is reset to full width (400) and green for the new countdown.
                GameUI.Instance.progressBar.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 16);
                GameUI.Instance.progressBar.color = new Color(0, 160.0f / 255, 0);
            }

            // In guard mode, each spawn uses up one count, and the remaining ones follow 0.2
            // seconds apart. After the last one, the next spawn waits GuardFinishTime, and falling
            // god mode is switched off after that same delay.
            if (GameConstants.isGodModeFalling && GameConstants.GuardModeCount > 0)
            {
                GameConstants.GuardModeCount--;
                if (GameConstants.GuardModeCount <= 0)
                {
                    nextTime = GameConstants.GuardFinishTime;
                    StartCoroutine(DisableGuard(nextTime));
                }
                else
                {
                    nextTime = 0.2f;
                }
            }                    
        }
        else
        {
            if (GameUI.Instance != null)
            {
                // Fraction of the interval still left; for example, with time 10, nextTime 2 and
                // Time.time 11, koef is 0.5, so the bar is yellow and 200 wide.
                float koef = ((time + nextTime) - Time.time) / nextTime;
                if (koef >= 0.66f)
                {
                    GameUI.Instance.progressBar.color = new Color(0, 160.0f / 255, 0);
                }
                else if (koef >= 0.33f)
                {
                    GameUI.Instance.progressBar.color = new Color(1, 200.0f / 255, 0);
                }
                else
                {
                    GameUI.Instance.progressBar.color = new Color(160.0f / 255, 0, 0);
                }

                GameUI.Instance.progressBar.GetComponent<RectTransform>().sizeDelta = new Vector2(400 * koef, 16);
            }
        }
    }

    IEnumerator DisableGuard(float time)
    {
        yield return new WaitForSeconds(time);
        GameConstants.isGodModeFalling = false;
    }
    /// <summary>
    /// The code before the first yield runs inside CreateEnemy, so the flag is cleared and the
    /// added delay applies before FixedUpdate continues.
    /// </summary>
    IEnumerator CreateWhale_Petun()
    {
        // Cleared first, so only one pair is spawned per set flag.
        GameConstants.isWhale_petun = false;
        GameUI.Instance.ShowBoxItem(GameConstants.Whale_petun_Param.ID, Color.red);
        // nextTime was just reset to 0 by FixedUpdate, so this becomes 1.5 seconds plus a fresh
        // interval; the guard branch can still overwrite it.
        nextTime += 1.5f + GetNexTime();
        yield return new WaitForSeconds(1.5f);
        GameUI.Instance.ShowBoxItem(GameConstants.Whale_petun_Param.ID, Color.red);

        
        // The two objects share one parameter set but get different prefabs, fixed names and the
        // first two parents.
        var go = Instantiate(Resources.Load(GameConstants.Whale_petun_Param.PrefabPath), parentsVertical[0].transform) as GameObject;
        go.name = "Whale";
        var enemy = go.GetComponent<Enemy>();
        enemy.Initialize(GameConstants.Whale_petun_Param);

        go = Instantiate(Resources.Load(GameConstants.Whale_petun_Param.PrefabPath1), parentsVertical[1].transform) as GameObject;
        go.name = "Petun";
        enemy = go.GetComponent<Enemy>();
        enemy.Initialize(GameConstants.Whale_petun_Param);
    }

    void CreateEnemy()
    {
        if (GameConstants.isWhale_petun)
        {
            StartCoroutine(CreateWhale_Petun());
            return;
        }

        EnemyParam enemy;
        while (true)
        {
            // Keeps drawing until an entry's MinFloor has been reached. While a horizontal enemy
            // is active and the player type is not Default, the entry's PlayerType must also
            // match.
            enemy = fallingEnemys.enemysList[Utils.RandomRange(0, fallingEnemys.enemysList.Length)];

            if (GameConstants.isHorisontalEnemyActive)
            {
                if (GameConstants.Player.PlayerType == JsonClasses.PlayerParams.PLAYER_TYPE.Default)
                {
                    if (GameConstants.MaxGeneratedFloor >= enemy.MinFloor)
                    {
                        break;
                    }
                }
                else
                {
                    if (enemy.PlayerType == GameConstants.Player.PlayerType &&
                        GameConstants.MaxGeneratedFloor >= enemy.MinFloor)
                    {
                        break;
                    }
                }
            }
            else
            {
                if (GameConstants.MaxGeneratedFloor >= enemy.MinFloor)
                {
                    break;
                }
            }
        }

        // Spawns under a random parent. The object is named after the ID, which Enemy and AC
        // compare against collider names and which GameOver records as the killer.
        GameObject parenVertical = parentsVertical[Utils.RandomRange(0, parentsVertical.Length)];
        GameObject go = Instantiate(Resources.Load(enemy.PrefabPath), parenVertical.transform) as GameObject;
        go.name = enemy.ID;
        Enemy e = go.GetComponent<Enemy>();
        e.Initialize(enemy);
    }

    /// <summary>
    /// Spawns a chosen list entry under a chosen parent. A nonzero Speed is written into the stored
    /// entry itself, which the random CreateEnemy also draws from.
    /// </summary>
    public void CreateEnemy(int index, int parentIndex, float Speed = 0)
    {
        EnemyParam enemy = fallingEnemys.enemysList[index];

        if(Speed != 0)
        {
            enemy.Speed = Speed;
        }

        GameObject parenVertical = parentsVertical[parentIndex];
        GameObject go = Instantiate(Resources.Load(enemy.PrefabPath), parenVertical.transform) as GameObject;
        go.name = enemy.ID;
        Enemy e = go.GetComponent<Enemy>();
        e.Initialize(enemy);
    }
}

using UnityEngine;

/// <summary>
/// Grows a new achievement icon from nothing over one second, shrinks it over the next second while
/// flying it to the object tagged "MoneyFinishEffect", then destroys it there.
/// </summary>
public class AchievementEffect : MonoBehaviour
{
    private GameObject finish;
    private const float speed = 1000;

    private float scaleUpTime = 1;
    private float scaleDownTime = 1;

    // Use this for initialization
    void Start()
    {
        finish = GameObject.FindGameObjectWithTag("MoneyFinishEffect");

        transform.localScale = new Vector3(0, 0, 1);
    }

    void MoveToFinish()
    {
        // 1000 units per second times frame time, so at 60 fps about 16.7 units per frame.
        var step = speed * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, finish.transform.position, step);
        // MoveTowards lands exactly on the target once the remaining distance is under one step,
        // so exact equality is reached.
        if (transform.position == finish.transform.position)
        {
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        scaleUpTime -= Time.deltaTime;
        if (scaleUpTime > 0)
        {
            // Scale runs from 0 to 1 as scaleUpTime falls from 1 to 0; with 0.25 s left the scale
            // is 0.75.
            transform.localScale = new Vector3(1 - scaleUpTime, 1 - scaleUpTime, 1);
        }
        else
        {
            scaleDownTime -= Time.deltaTime;
            if (scaleDownTime > 0)
            {
                transform.localScale = new Vector3(scaleDownTime, scaleDownTime, 1);
            }
            // Movement starts only after the grow phase and keeps going after the shrink phase
            // ends, until the target is reached.
            MoveToFinish();
        }
    }

    //Путь к картинке должен быть относительно ресурсов
    public void SetImagePath(string Path)
    {
        GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(Path);
    }
}

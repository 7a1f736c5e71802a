/*
 * Rotates a ring of horse images around a set of points one step per PlayAnima call: each horse
 * moves to the point after its previous one, is reparented there, and scales and swaps sprites on
 * the way by whether the point is even (back) or odd (front). Arriving at point 2 shows the back
 * sprite; any other point shows the front.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TrojanHorse : MonoBehaviour
{
    [SerializeField]
    private Image[] horse;
    [SerializeField]
    private Transform[] points;
    [SerializeField]
    private Sprite front;
    [SerializeField]
    private Sprite back;
    private int playTime;
    int backIndex = 2;
    public void PlayAnima()
    {
        playTime++;
        for (int i = 0; i < horse.Length; i++)
        {
            // Wraps with the point count, e.g. with 4 points on the first call horse 0 goes to
            // point 1 and horse 3 to 4 % 4 = 0.
            int pointIndex = i + playTime;
            if (pointIndex > (points.Length - 1))
            {
                pointIndex %= points.Length;
            }
            // Copied so each completion callback refers to its own horse.
            int index = i;
            if (pointIndex % 2 == 0) // back
            {
                if (pointIndex == 0)
                {
                    horse[index].transform.DOScale(1, 1);
                }
                else
                {
                    horse[index].transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
                    horse[index].sprite = back;
                    horse[index].SetNativeSize();
                    horse[index].transform.DOScale(1, 1);
                }
            }
            else // front
            {
                if (pointIndex == 1)
                {
                    horse[index].transform.DOScale(0.7f, 1);
                }
                else
                {
                    horse[index].transform.DOScale(1.4f, 1).OnComplete(
                        () => {
                            horse[index].transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                        });
                }
            }
            horse[index].transform.SetParent(points[pointIndex]);
            horse[index].transform.DOMove(points[pointIndex].position, 1).OnComplete(
                ()=> {
                    if (pointIndex == backIndex)
                    {
                        horse[index].sprite = back;
                    }
                    else
                    {
                        horse[index].sprite = front;
                    }
                    horse[index].SetNativeSize();
                });
        }
    }
}

/*
 * Deals and flips a row of cards: Init hides every face image, slides Cards[0] and Cards[2] from
 * x=275 out to 0 and 550, then spins all cards one full turn; Play turns one card edge-on, shows
 * its face image, and turns it back.
 */
using UnityEngine;
using DG.Tweening;
public class MagicCard : MonoBehaviour
{
    [SerializeField]
    private Transform[] Cards;
    [SerializeField]
    private GameObject[] CardsImage;
    /// <summary>
    /// Set by Play so the PlayEnd callback knows which card to reveal.
    /// </summary>
    private int cardIndex;

    public void Init()
    {
        for (int i = 0; i < CardsImage.Length; i++)
        {
            CardsImage[i].SetActive(false);
        }
        Cards[0].transform.localPosition = new Vector3(275, 0, 0);
        Cards[0].transform.DOLocalMoveX(0, 0.5f);
        Cards[2].transform.localPosition = new Vector3(275, 0, 0);
        Cards[2].transform.DOLocalMoveX(550, 0.5f).OnComplete(InitEnd);
    }
    void InitEnd()
    {
        for (int i = 0; i < Cards.Length; i++)
        {
            Cards[i].DORotate(new Vector3(0, 360, 0), 1, RotateMode.FastBeyond360);
        }
    }
    public void Play(int index)
    {
        cardIndex = index;
        Cards[cardIndex].DORotate(new Vector3(0, 90, 0), 0.3f, RotateMode.Fast).OnComplete(PlayEnd);
    }
    void PlayEnd()
    {
        CardsImage[cardIndex].SetActive(true);
        Cards[cardIndex].DORotate(new Vector3(0, 0, 0), 0.3f, RotateMode.Fast);
    }
}

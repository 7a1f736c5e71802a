/*
 * Shows one letter card that loads its letter's images when the letter is learned and flips
 * between front and back faces when clicked. Start either requests the resource or builds a bare
 * one from the letter data, and both paths end in Refresh, which broadcasts LoadFinish once the
 * card is ready. The click handler given to Init is called with the face that shows after the
 * flip, and the flip ends by broadcasting OnItemMoveDone.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class MagicWordCardItem : MonoBehaviour
{
    [SerializeField]
    private ELETTER eLETTER;
    [SerializeField]
    private RawImage _capitalImage;
    [SerializeField]
    private RawImage _lowerImage;
    [SerializeField]
    private RawImage _iconImage;
    [SerializeField]
    private RawImage _wordImage;
    [SerializeField]
    private Button _btnCard;
    [SerializeField]
    private GameObject _goFront;
    [SerializeField]
    private GameObject _goBack;
    [SerializeField]
    private Transform _wordPos;
    private Callback<bool,LetterResource> _onClick;
    private bool _isLearn;
    private LetterResource _letterResource;
    private bool _isFront = true;

    private void Start()
    {
        _btnCard.onClick.AddListener(OnClick);
        LetterData letterData = AllLetter.GetLetterData(eLETTER);
        if (letterData.IsLearn)
        {
            LetterResourceCatch.Instance.GetLetterResource(eLETTER,LoadResourceCallBack);
        }
        else
        {
            // Locked letters get no textures; the resource carries only the letter data, so a
            // click can still report the card as locked.
            _letterResource = new LetterResource() { LetterData =letterData };
            Refresh();
        }
      
    }

    private void LoadResourceCallBack(LetterResource letterResource)
    {
        _isLearn = letterResource.LetterData.IsLearn;
        _capitalImage.texture = letterResource.CapitalSprite;
        _lowerImage.texture = letterResource.LowerSprite;
        _iconImage.texture = letterResource.IconSprite;
        _wordImage.texture = letterResource.WordSprite;

        _letterResource = letterResource;

        Refresh();
    }



    private void OnDestroy()
    {
        _btnCard.onClick.RemoveListener(OnClick);
    }

    public void Init(Callback<bool, LetterResource> onClick)
    {
        _onClick = onClick;

    }

    private void Refresh()
    {
        BroadcastManager.Broadcast(MagicWordMgs.LoadFinish);

        // Locked cards stop here after the broadcast, so their face objects keep the state set in
        // the scene.
        if (!_isLearn)
        {
            return;
        }
       
        _goFront.SetActive(_isFront);
        _goBack.SetActive(!_isFront);
        _capitalImage.SetNativeSize();
        _lowerImage.SetNativeSize();
        _iconImage.SetNativeSize();
        _wordImage.SetNativeSize();

        _wordImage.transform.position = _wordPos.position;
    }

    private void OnClick()
    {

        // Locked cards report without flipping; until Init sets the handler, clicks on any card do
        // nothing.
        if (!_isLearn)
        {
            _onClick?.Invoke(_isFront, _letterResource);
            return;
        }

        if (_onClick!=null)
        {
            _isFront = _isLearn ? !_isFront : _isFront;

            // Rotating to 90 degrees turns the card edge-on, where DoRotateDone swaps the faces
            // before turning back; the handler is told the new face at once, before the animation
            // ends.
            transform.DORotate(new Vector3(0, 90, 0), 0.2f, RotateMode.Fast).OnComplete(
                 DoRotateDone);
            _onClick.Invoke(_isFront,_letterResource);
        }
    }

    private void DoRotateDone()
    {
        _goFront.SetActive(_isFront);
        _goBack.SetActive(!_isFront);
        transform.DORotate(new Vector3(0, 0, 0), 0.2f, RotateMode.Fast).OnComplete(
                   HideMask);
    }

    private void HideMask()
    {
        BroadcastManager.Broadcast(MagicWordMgs.OnItemMoveDone);
    }
}

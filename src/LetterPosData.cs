/*
 * Editor-creatable Unity asset storing a serialized list of LetterPos entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class LetterPosData:ScriptableObject
{
    [SerializeField]
    public List<LetterPos> Data=new List<LetterPos>();
}

/*
 * Holds, per controller type, a set of input icons keyed by name, saved through a list of
 * InputIcon entries that the dictionary is rebuilt from.
 */
using System;
using System.Collections.Generic;
using CS.GUI;
using Rewired;
using UnityEngine;
using UnityEngine.Serialization;



[CreateAssetMenu(fileName = "InputIcons", menuName = "CS/InputIcons", order = 105)]
public class InputIcons : ScriptableObject{
  public ControllerType controlType;
  
  public InputIconsDictionary inputIcons;

}

[System.Serializable]
public class InputIconsDictionary : Dictionary<string,InputSpritePack>, ISerializationCallbackReceiver {

  [SerializeField]
  private List<InputIcon> inputIcons;

  public void OnAfterDeserialize(){
    if(inputIcons.Count != this.Count){
      OnBeforeSerialize();
    }
  }

  /// <summary>
  /// The dictionary is rebuilt from the list each time, so entries added to it in code are dropped.
  /// If a keyName repeats, its first entry is kept.
  /// </summary>
  public void OnBeforeSerialize(){
    this.Clear();
    if(inputIcons == null){
      inputIcons = new List<InputIcon>();
    }
    for(int i = 0; i < inputIcons.Count; i++){
      if(!this.ContainsKey(inputIcons[i].keyName)){
        this.Add(inputIcons[i].keyName,inputIcons[i].keyIcon);
      }
    }
  }

}

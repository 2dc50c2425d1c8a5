/*
 * A list window for internet radio streams. Opening it runs CreateList, which destroys every
 * GameObject in StreamList.
 */
using System;
using DG.Tweening;
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using Random = UnityEngine.Random;
using Toggle = UnityEngine.UI.Toggle;
using CS.GUI;

namespace CS.GUI
{
	public class GUIRadioInternetStreams : GUIBasicListWindow
	{
		public InputField StreamLink;
		public InputField StreamName;
		public GameObject StreamCell;
		public List<GameObject> StreamList;
		public RadioInternetMenager radio;
		public GameObject FieldForCells;

		void Start()
		{
		}

		public void CreateList()
		{
			foreach(var i in StreamList)
			{
				// The objects are destroyed, but StreamList still holds the references to them.
				Destroy(i);
			}
		}

		public override void OpenWindow()
		{
			base.OpenWindow();
			CreateList();
		}
	}
}

/*
 * Singleton that holds the repair companies and the selected index. SelectNext and SelectPrev step
 * through the list cyclically and set the company to hire.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class RepairCompanyList : Singleton<RepairCompanyList> {
    [SerializeField] private RepairCompany selectedToHire;
    [SerializeField] private int selectedCompanyID = 0;

    public List<RepairCompany> AvibleCompany = new List<RepairCompany>();

    public RepairCompany SelectedToHire {
        get {
            // With nothing selected, the first listed company is used. An empty list logs an error
            // and returns null.
            if (selectedToHire == null) {
                try {
                    selectedToHire = AvibleCompany[0];
                }
                catch {
                    Debug.LogError("Empty RepairCompanyList, Attach companies in inspector");
                }
            }

            return selectedToHire;
        }
        set { selectedToHire = value; }
    }

    public int SelectedCompanyID {
        get { return selectedCompanyID; }
        // Wraps the ID by the list size; for example, 4 with three companies becomes 1.
        set { selectedCompanyID = (value % AvibleCompany.Count); }
    }

    public RepairCompany Get(int positionModifier, bool setToHire = false) {
        // Wraps both ways. With three companies and ID 0, a modifier of -1 gives -1, which the
        // loop turns into 2. ID 2 plus 1 gives 3, which the modulo turns into 0.
        var value = SelectedCompanyID + positionModifier;
        if (value > 0) value %= AvibleCompany.Count;
        while (value < 0) value += AvibleCompany.Count;
        if (setToHire) {
            SelectedCompanyID = value;
            SelectedToHire = AvibleCompany[value];
            Debug.Log("Selected Company ID: "+value);
        }

        return AvibleCompany[value];
    }

    public void SelectNext() {
        Get(1, true);
    }

    public void SelectPrev() {
        Get(-1, true);
    }
}

/*
 * Serializable configuration for a figurine bundle: display name, ID, localization ID and icon,
 * plus a grid of figure IDs stored as rows of figures. GetIDsQueue flattens that grid into a queue
 * that FigurinesDrawer takes from one slot at a time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    [System.Serializable]
    public class FigurinesBundleData
    {
        [SerializeField]
        private string displayName;

        public string DisplayName { get => this.displayName; }

        [SerializeField]
        private int id;
        public int ID { get => id; }
        

        [SerializeField]
        private string locID;
        public string LocID
        {
            // An empty or null locID falls back to the display name.
            get => string.IsNullOrEmpty(locID) ? this.displayName : this.locID;
        }

        [SerializeField]
        private Sprite iconSprite;
        public Sprite IconSprite { get => this.iconSprite; }

        public List<FiguresBundleRow> FiguresColumn;

        public Queue<int> GetIDsQueue()
        {
            Queue<int> IDsQueue = new Queue<int>();
            // The order is every figure of the first row, then every figure of the next row, and
            // so on.
            foreach (var row in this.FiguresColumn)
                foreach (var figure in row.FiguresInRow)
                    IDsQueue.Enqueue(figure.FigureID);

            return IDsQueue;
        }
    }

    [System.Serializable]
    public class FiguresBundleRow
    {
        public List<FigureData> FiguresInRow;
    }

    [System.Serializable]
    public class FigureData
    {
        public int FigureID;
    }
}

/*
 * Component holding a cloth's id, paired cloth id and slot index.
 */
using UnityEngine;

namespace JALTARIO
{
    public class Cloth : MonoBehaviour
    {
        public int m_ClothId;
        public int m_PairClothid;
        public int m_SlotIndex;
        void Start()
        {

        }

        void Update()
        {

        }

        public bool IsUpCloth()
        {
            // Ids below 5 count as up cloth: id 4 gives true, id 5 false.
            return m_ClothId < 5;
        }
    }
}

using UnityEngine;

/// <summary>
/// A row of rank stars: the first rank stars are lit, and stars past maxStars are hidden.
/// </summary>
public class RankStars : MonoBehaviour
{
    public GameObject[] m_Stars;
    public GameObject[] m_LitStars;

    public void SetStars(int rank, int maxStars = 6)
    {
        for (int i = 0; i < m_Stars.Length; i++)
        {
            m_Stars[i].SetActive(i < maxStars);
            if (i < m_LitStars.Length)
            {
                m_LitStars[i].SetActive(i < rank && i < maxStars);
            }
        }
    }
}

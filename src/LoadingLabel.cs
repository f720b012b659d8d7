/*
 * On Start, sets the attached UILabel's loading text from the stored Language preference. Any
 * other value, including an unset one, leaves the existing text.
 */
using UnityEngine;

public class LoadingLabel : MonoBehaviour
{
    void Start()
    {
        switch(PlayerPrefs.GetString("Language")){
            case "French": GetComponent<UILabel>().text = "Chargement...";break;
            case "Spanish": GetComponent<UILabel>().text = "Cargando...";break;
            case "Russian": GetComponent<UILabel>().text = "Загрузка...";break;
            case "German": GetComponent<UILabel>().text = "Lade...";break;
        }
    }

    void Update()
    {
    }
}

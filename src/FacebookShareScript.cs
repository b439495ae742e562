/*
 * Passes the texture of the assigned object's sprite, with a fixed message, to
 * UM_ShareUtility.FacebookShare.
 */
using UnityEngine;

public class FacebookShareScript : MonoBehaviour {

    //Facebook share
    public GameObject image;

	public void FacebookShare(){
        // Needs image assigned with a SpriteRenderer that holds a sprite; sprite.texture is the
        // sprite's whole source texture.
        Texture2D texture = image.GetComponent<SpriteRenderer>().sprite.texture;
        UM_ShareUtility.FacebookShare("Congrats you SUUUUUUUUUUUCK!!", texture);
    }
}

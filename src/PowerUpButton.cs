/*
 * Drives one power-up button, showing its charge count and a radial cooldown fill. UpdateAmmount
 * reads the charge count and cooldown length for powerUpType from SaveManager and sets hasPowerUp.
 * Initialize, reset and CheckCooldown use hasPowerUp to decide whether the button is clickable.
 * After a use, reset disables the button and fills the timer, and Update drains the timer until
 * the button is re-enabled. reset also starts a looping glow pulse that runs until StopGlow ends
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class PowerUpButton : MonoBehaviour 
{
	public enum Type
	{
		Speed,
		Shield,
		SonicWave,
		Magnet
	}
	
	public Type powerUpType;
	
	public Image CdTimerImage;
	public TextMeshProUGUI AmmountText;
	
	private bool isOnCooldown = false;
	private bool hasPowerUp = false;
	public Image glow;
	
	private float cdTime;
	
	private Animator _buttonAnimator;
	
	private void Start()
	{
		// EnableButton uses this animator, so Start must run before it is called.
		_buttonAnimator = GetComponent<Animator>();
		_buttonAnimator.SetBool("Visible", true);
		
		// The glow starts fully transparent and only becomes visible once AnimGlow runs.
		glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, 0f);
		
		UpdateAmmount();
	}
	
	public void EnableButton(bool isEnabled)
	{
		_buttonAnimator.SetBool("Visible", isEnabled);
	}
	
	private void Update()
	{
		if (isOnCooldown == true)
		{
			// Empties a full image in cdTime seconds; with cdTime 4, each second removes 0.25 of
			// the fill.
			CdTimerImage.fillAmount -= Time.deltaTime / cdTime;
			
			if (CdTimerImage.fillAmount <= 0)
			{
				CdTimerImage.fillAmount = 0;
				isOnCooldown = false;
				this.gameObject.GetComponent<Button>().interactable = true;
			}
		}
	}
	
    public void reset()
    {
        UpdateAmmount();
        this.gameObject.GetComponent<Button>().interactable = false;
        this.CdTimerImage.fillAmount = 1.0f;
        // With no charge left the button stays disabled with a full timer, since Update drains
        // only while on cooldown.
        if (hasPowerUp == true)
        {
            this.isOnCooldown = true;
        }
        else
        {
            this.isOnCooldown = false;
        }

		AnimGlow();
    }
	
	public void StopGlow()
	{
		PowerupManager.PowerupDeactivate -= StopGlow;
		this.glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, 0f);
		// Killing the tweens without completing them skips their OnComplete callbacks, which
		// breaks the ToAlphaOne and ToAlphaZero chain.
		this.glow.DOKill(false);
	}
	
	private void AnimGlow()
	{
		ToAlphaOne();
	}
	
	private void ToAlphaZero()
	{
		// The two fades start each other on completion, so the glow pulses once a second until
		// DOKill stops it.
		glow.DOFade(0f, 0.5f).OnComplete(ToAlphaOne);
	}
	
	private void ToAlphaOne()
	{
		glow.DOFade(1f, 0.5f).OnComplete(ToAlphaZero);
	}
	
	public void Initialize()
	{
		UpdateAmmount();
		
		if (hasPowerUp == true)
		{
			this.gameObject.GetComponent<Button>().interactable = true;
			this.CdTimerImage.fillAmount = 0f;
			this.isOnCooldown = false;
		}

		else
		{
			this.gameObject.GetComponent<Button>().interactable = false;
			this.CdTimerImage.fillAmount = 1f;
		}
	}
	
	public void UpdateAmmount()
	{
		switch(powerUpType)
		{
			case Type.Speed:
                if(SaveManager.extraSpeed > 0)
                {
				hasPowerUp = true;
				}
				
				else
				{
					hasPowerUp = false;
				}

				AmmountText.SetText("{0}", SaveManager.extraSpeed);
				cdTime = SaveManager.speedCooldown;
				break;

            case Type.Shield:
                if(SaveManager.shield > 0)
				{
				hasPowerUp = true;
				}
				
				else
				{
					hasPowerUp = false;
				}

                AmmountText.SetText("{0}", SaveManager.shield);
				cdTime = SaveManager.shieldCooldown;
				break;

            case Type.SonicWave:
                if(SaveManager.sonicWave > 0)
				{
				hasPowerUp = true;
				}
				
				else
				{
					hasPowerUp = false;
				}

                AmmountText.SetText("{0}", SaveManager.sonicWave);
                cdTime = SaveManager.sonicWaveCooldown;
                break;

            case Type.Magnet:
            if(SaveManager.magnet > 0)
				{
				hasPowerUp = true;
				}
				
				else
				{
					hasPowerUp = false;
				}

			cdTime = SaveManager.magnetCooldown;
                break;
		}
	}
	
	public void CheckCooldown()
	{
		UpdateAmmount();

		// Enables the button only when no cooldown is running, so one in progress is not cut
		// short, and only when a charge is left.
		if (isOnCooldown == false && hasPowerUp == true)
			{
				this.gameObject.GetComponent<Button>().interactable = true;
				this.CdTimerImage.fillAmount = 0f;
			}
	}
}

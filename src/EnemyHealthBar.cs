/*
 * Pooled health bar for one enemy: Claim binds it to an enemy and activates it, and Update
 * releases it as soon as the enemy or its health component is gone. Each frame the main fill
 * follows the health percentage, while a second "hurt" fill lags behind it and drains at
 * hurtFillSpeed per second after damage. FadeIn fades every child graphic up and starts a
 * one-second fill-in during which both fills sweep from empty to full, overriding the health
 * values written earlier in the same frame. The prefab is loaded once from ChaosBundle and cached
 * statically.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyHealthBar : MonoBehaviour
{
    #region Health Portion
        private int healthDelayStopwatchID = -1;
        public float healthUpdateDelayTime = 0.4f;
        public float hurtFillSpeed;
        private float prevHealth;
        private float currentHealth;
        private float changingHealth;
        private bool isHealthChanging;
    #endregion

    #region Initial Fill-in Portion
            private UnityEngine.UI.Graphic[] _allGraphics;
            /// <summary>
            /// Child graphics are collected on first use and cached, so graphics added later are
            /// not picked up.
            /// </summary>
            private UnityEngine.UI.Graphic[] AllGraphics
            {
                get
                {
                    if (_allGraphics == null)
                    {
                        _allGraphics = GetComponentsInChildren<UnityEngine.UI.Graphic>();
                    }

                    return _allGraphics;
                }
            }
            // FADE IN
            private float fadeInTime;
            // FILL IN
            private float fillInTime; 
            private float fillInTimer;
            private float fillAmount;
            private bool fillingIn;
     #endregion

    private Text enemyNameText;
    private Image HPBarFill;
    private Image HPBarHurtFill;
    private Image shieldBarFill;
    private Enemy enemy;
    private static GameObject prefab;


    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/UI/EnemyHealthBar.prefab");
            }

            return prefab;
        }
    }

    private void Awake()
    {
        enemyNameText = transform.Find("EnemyName").GetComponent<Text>();
        TextManager.AddUIRef(string.Empty, enemyNameText, true);

        HPBarFill = transform.Find("HealthBarFill").GetComponent<Image>();
        HPBarHurtFill = transform.Find("HealthBarHurtFill").GetComponent<Image>();
        shieldBarFill = transform.Find("ShieldBarFill").GetComponent<Image>();
    }

    private void Update()
    {
        // Releasing Logic
        if (enemy == null || enemy.health == null)
        {
            // Release resets state and deactivates the object, so the bar returns to an unclaimed
            // state.
            Release();
            return;
        }

        HandleHealth();
        HandleShield();
        // HandleFillIn runs last so that, while filling in, its sweep overwrites the fills set by
        // HandleHealth.
        HandleFillIn();
    }

    private void Release()
    {
        Reset();
        gameObject.SetActive(false);
    }

    private void Reset()
    {
        enemy = null;

        isHealthChanging = false;
        changingHealth = 0.0f;
        currentHealth = 0.0f;
        prevHealth = 0.0f;

        HPBarFill.fillAmount = 0.0f;
        HPBarHurtFill.fillAmount = 0.0f;
        shieldBarFill.fillAmount = 0.0f;

        fillingIn = false;
        // Fill-in timings are restored on every Reset, so each claim starts with a full fillInTime
        // countdown.
        fadeInTime = 0.5f;
        fillInTime = 1.0f;
        fillInTimer = fillInTime;
    }

    public void Claim(Enemy enemy)
    {
        Reset();
        this.enemy = enemy;
        gameObject.SetActive(true);
    }

    public void FadeIn()
    {
        if (!gameObject.activeSelf) { gameObject.SetActive(true); }
        foreach (Graphic graphic in AllGraphics)
        {
            // Alpha starts slightly above zero and cross-fades to fully opaque over 0.25 seconds.
            graphic.canvasRenderer.SetAlpha(0.01f);
            graphic.enabled = true;
            graphic.CrossFadeAlpha(1f, 0.25f, false);
        }

        fillingIn = true;
    }

    private void HandleFillIn()
    {
        if (!fillingIn) { return; }

        if (fillInTimer <= 0)
        {
            fillingIn = false;
            return;
        }

        fillInTimer -= Time.deltaTime;
        // Example: with fillInTime 1.0 and 0.25 seconds elapsed, the timer is 0.75 and both fills
        // are 0.25.
        fillAmount = 1 - (fillInTimer / fillInTime);
        HPBarFill.fillAmount = fillAmount;
        HPBarHurtFill.fillAmount = fillAmount;
    }

    private void HandleHealth()
    {
        currentHealth = enemy.health.healthStat.CurrentValue;

        // Any drop in health restarts the delay stopwatch; the stopwatch check decides whether the
        // lagging value restarts from the previous health.
        if (currentHealth < prevHealth)
        {
            if (ChaosStopwatch.Check(healthDelayStopwatchID))
            {
                changingHealth = prevHealth;
            }

            healthDelayStopwatchID = ChaosStopwatch.Begin(healthUpdateDelayTime);
        }

        // The lagging value only moves downward, towards the current health, at hurtFillSpeed
        // units per second.
        changingHealth = changingHealth - (changingHealth > currentHealth ? Time.deltaTime * hurtFillSpeed : 0);
        prevHealth = currentHealth;

        HPBarFill.fillAmount = enemy.health.HealthPercentage;
        // The hurt fill is measured against the modified maximum health, e.g. a lagging value of
        // 80 against a maximum of 100 gives 0.8.
        HPBarHurtFill.fillAmount = changingHealth / enemy.health.healthStat.ModifiedValue;
    }

    private void HandleShield()
    {
        shieldBarFill.fillAmount = enemy.health.ShieldPercentage;
    }

    public void SetName(string givenName)
    {
        enemyNameText.text = givenName;
    }
}

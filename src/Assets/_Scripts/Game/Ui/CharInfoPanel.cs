/*
 * Info panel for a unit on the battlefield. Show reads the unit's Target and stats, picks the
 * player's or opponent's settings by comparing the unit's command with the local side, and fills
 * in the image, level, frame, attack and defence types, damage range, defence and the deltas. It
 * then starts a coroutine that keeps the delta texts and HP display current each frame and
 * animates two HP bars. When the unit's HP reaches zero, the coroutine hides the panel after a
 * second. Hide clears the target and stops the coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets._Scripts.All;
using Assets._Scripts.Data;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.GameControll;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.Ui
{
    class CharInfoPanel : UiPanel
    {
        [Serializable]
        public class ContrChar
        {
            public Image Image;
            public GameObject Parent;
        }

        /// <summary>
        /// Records a unit's max HP, defence and attack at construction and reads Hp live from the
        /// target; Dispose detaches its handlers from the stats events and drops the stats
        /// reference.
        /// </summary>
        class StatMonitore : IDisposable
        {
            public float MaxHp;
            public float Defence;
            public float Attack;
            ObjectStats _stats;
            Target _target;

            public StatMonitore(ObjectStats stats, Target target)
            {
                _stats = stats;
                _target = target;
                MaxHp = stats.Hp;
                Defence = stats.Defence;
                Attack = stats.MaxDamage;
            }

            public float Hp
            {
                get
                {
                    return _target.Hp;
                    }
            }

            void OnHpChaged(float hp)
            {
                MaxHp = hp;
            }
            void OnDefenceChanged(float def)
            {
                Defence = def;
            }
            void OnDamageChanged(float attack)
            {
                Attack = attack;
            }
            public void Dispose()
            {
                _stats.OnHpChaged -= OnHpChaged;
                _stats.OnDefenceChanged -= OnDefenceChanged;
                _stats.OnMaxDamageChanged -= OnDamageChanged;
                _stats = null;
            }
        }

        public Image unitImg;
        public Image unitBorder;
        public Image HpBar;
        public Image BgHpBar;
        public Image AttakType;
        public Image DefenceType;
        public Text unitlevel;
        public Text HpCount;
        public Text AttakForce;
        public Text Defence;
        public Text AttackType;
        public Text AttakForceDelta;
        public Text DefenceDelta;
        public Sprite[] AttakTypes;
        public Sprite[] DefenceTypes;
        private Target _target;

        Coroutine _monitore;

        public override void Init()
        {
            base.Init();
        }

        public override void Hide()
        {
            base.Hide();
            // The monitor is stopped, so one waiting to hide a dead unit's panel cannot hide the next.
            if (_target != null)
                _target = null;
            if (_monitore != null)
                StopCoroutine(_monitore);
            _monitore = null;
        }
        
        public void Show(GameObject unit)
        {
            Show();

            var target = unit.GetComponent<Target>();
            var stats = target.DefendData.Stats;
            _target = target;

            var owner = CrossSettings.BattleSettings.Player;

            // The main player is command 0, so a unit of command 1 belongs to the opponent; the
            // other player sees the reverse.
            if (NetServices.Instance.IsMainPlayer)
            {
                if (target.CommandId == 1) { 
                    owner = CrossSettings.BattleSettings.Opponent;
                }
            }
            else
            {
                if (target.CommandId == 0) { 
                    owner = CrossSettings.BattleSettings.Opponent;
                }
            }
            // The unit's settings are found by a key built from the GameObject name, and the
            // owner's Units must contain that key.
            string key = NetServices.NameToKey(unit.name);
            Unit unitData = owner.Units[key];
            
            unitImg.sprite = unitData.UnitData.view;
            unitlevel.text= Localizer.GetTextLocalize("Level") + " - " + unitData.level;
            if (unitData.talismanType != UserData.ColorType.None)
            {
                unitBorder.enabled = true;
                unitBorder.sprite = GameUiController.Instance.GetColorFrame(unitData.talismanType);
            }
            else
            {
                unitBorder.enabled = false;
            }
            
            // The attack and defence type enums index the sprite arrays, so each array needs a
            // sprite for every enum value used.
            AttakType.sprite = AttakTypes[(byte)stats.AttackType];
            DefenceType.sprite = DefenceTypes[(byte)stats.DefType];

            // The "####" format writes no digits for zero, so a zero shows as an empty string, and
            // 12.6 shows as 13.
            AttakForce.text = stats.minDamage.ToString("####") + " - " + stats.maxDamage.ToString("####");

            Defence.text = stats.defence.ToString("#####");

            string attack_type = "";

            if (stats.isGroundAttacker)
            {
                attack_type = Localizer.GetTextLocalize("Ground");
            }
            if (stats.IsAirAttacker)
            {
                attack_type += "  " + Localizer.GetTextLocalize("Air");
            }

            AttackType.text = attack_type;

            // Shows the difference between MaxDamage and maxDamage; for example, 30 and 25 give 5.
            var delta = stats.MaxDamage - stats.maxDamage;

            AttakForceDelta.text = delta.ToString("#####");

            delta = stats.Defence - stats.defence;

            DefenceDelta.text = delta.ToString("#####");

            // A monitor still running for an earlier unit is stopped, so only one coroutine writes
            // to the bars.
            if (_monitore != null)
                StopCoroutine(_monitore);
            _monitore = StartCoroutine(_Momitore());
        }

        int CalculateLengthOfMessage(Text text)
        {
            int totalLength = 0;
            CharacterInfo characterInfo = new CharacterInfo();

            char[] arr = text.text.ToCharArray();

            foreach (char c in arr)
            {
                text.font.GetCharacterInfo(Convert.ToChar("a"), out characterInfo, text.fontSize);
                totalLength += characterInfo.advance;

            }
            return totalLength * 2;
        }

        IEnumerator _Momitore()
        { 
            // Each start value is a cached copy compared every frame, so the texts are rewritten
            // only when a stat changes.
            var stats = _target.DefendData.Stats;
            float startMaxHp = 0;
            float startHp = _target.Hp;
            var startDefence = stats.Defence;
            var startAttackSpeed = stats.AttakSpeed;
            var startAttack = stats.MaxDamage;

            float koef = startMaxHp / startHp;
            float startKoef = koef;
            float time = 0f;
            var bgBarFolowTime = 0.5f;

            HpBar.fillAmount = BgHpBar.fillAmount = koef;

            while (_target != null)
            {

                if (stats.Defence != startDefence)
                {
                    startDefence = stats.Defence;
                    var delta = stats.Defence - stats.defence;
                    // A positive delta turns green, and zero or a negative delta turns red.
                    DefenceDelta.color = delta > 0f ? Color.green : Color.red;

                    DefenceDelta.text = delta.ToString("#####");
                }

                if (stats.MaxDamage != startAttack)
                {
                    startAttack = stats.MaxDamage;
                    var delta = stats.MaxDamage - stats.maxDamage;
                    AttakForceDelta.color = delta > 0f ? Color.green : Color.red;

                    AttakForceDelta.text = delta.ToString("#####");
                }

                if (startMaxHp != stats.Hp || startHp != _target.Hp)
                {
                    startMaxHp = stats.Hp;
                    // Negative HP is shown as 0.
                    startHp = _target.Hp > 0 ? _target.Hp : 0;
                    HpCount.text = string.Format("{0:########} / {1:########}", startHp, startMaxHp);
                }
                // Clamp01 keeps the fill ratio between 0 and 1; for example, 30 of 120 HP gives
                // 0.25.
                koef = Mathf.Clamp01(startHp / startMaxHp);
                // The background bar lags behind. The timer restarts while the bars are within
                // 0.05 of each other, or when the ratio changes within the first 0.5 s, and the
                // background moves only once the timer passes 0.5 s.
                if ((startKoef != koef && time <= bgBarFolowTime) || Mathf.Abs(HpBar.fillAmount - BgHpBar.fillAmount) < 0.05f)
                {
                    startKoef = koef;
                    time = 0;
                }
                // The front bar moves at 4 fill units per second and the background at 3, so a
                // full bar drains in 0.25 s and 0.33 s.
                HpBar.fillAmount = Mathf.MoveTowards(HpBar.fillAmount, koef, 4f * Time.deltaTime);
                if (time > bgBarFolowTime)
                {
                    BgHpBar.fillAmount = Mathf.MoveTowards(BgHpBar.fillAmount, koef, 3f * Time.deltaTime);
                }
                time += Time.deltaTime;
                yield return null;
                // Checked after the yield: once HP is zero and both bars have nearly emptied, the
                // bars are set to 0, the panel waits one second and then hides itself.
                if (koef <= 0f && HpBar.fillAmount < 0.02f && Mathf.Abs(HpBar.fillAmount - BgHpBar.fillAmount) < 0.05f)
                {
                    HpBar.fillAmount = BgHpBar.fillAmount = 0f;
                    yield return new WaitForSeconds(1f);
                    Hide();
                    yield break;
                }
            }
            _monitore = null;
        }
    }
}

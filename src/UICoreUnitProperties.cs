/*
 * Fills a unit's stat panel: SetData stores the unit data, then writes eight property rows in a
 * fixed order. The properties list must therefore hold at least eight rows, laid out as health,
 * damage, armor, attack speed, targets, speed, range and respawn time. Health and damage show the
 * base stat scaled by the upgrade coefficient for the given colour and level, followed by a green
 * gain up to the step found by NextLevel. The other rows show raw stats or localized labels.
 */
using Assets._Scripts.Data;
using Assets._Scripts.Game;
using System.Collections.Generic;
using UnityEngine;

public class UICoreUnitProperties : MonoBehaviour
{
    [SerializeField] private List<UIUintProperties> properties;

    [Header("Icon Properties")]
    [SerializeField] private List<Sprite> listAttack;
    [SerializeField] private List<Sprite> listArmor;
    [Space]
    [SerializeField] private Sprite attackSpeed;
    [SerializeField] private Sprite healthPoints;
    [SerializeField] private Sprite speed;
    [SerializeField] private Sprite range;
    [SerializeField] private Sprite target;
    [SerializeField] private Sprite time;

    private UnitData curUnitData;

    public void SetData(UnitData unitStats, UserData.ColorType colorType, int curLevel)
    {
        // curUnitData must be set before the row methods run, because every one of them reads it.
        curUnitData = unitStats;
        PHealthPoints(properties[0], colorType, curLevel);
        PDamage(properties[1], colorType, curLevel);
        PArmor(properties[2]);
        PAttackSpeed(properties[3]);
        PTargets(properties[4]);
        PSpeed(properties[5]);
        PRange(properties[6]);
        PRespawnTime(properties[7]);
    }

    #region Init

    private void PHealthPoints(UIUintProperties uip, UserData.ColorType colorType, int lvl)
    {
        uip.SetTitle = Localizer.GetTextLocalize("Health_Points");
        uip.SetIcon = healthPoints;

        var curValues = NetServices.CalculateCoeffDamage(curUnitData.unitStats.hp, GameSettings.GetUnitUpgradeCoeff(colorType, lvl));

        var nextLvl = new NextLevel(colorType, lvl);
        // The gain is the next-step HP minus the current HP, and both are rounded only for
        // display; 120 now and 132 next reads "120  +12".
        var gain = NetServices.CalculateCoeffDamage(curUnitData.unitStats.hp, GameSettings.GetUnitUpgradeCoeff(nextLvl.GetColor, nextLvl.GetLevel)) - curValues;
        uip.SetValues = string.Format("{0}  <color=#4BD61DFF>+{1}</color>", System.Math.Round(curValues), System.Math.Round(gain));
    }

    private void PDamage(UIUintProperties uip, UserData.ColorType colorType, int lvl)
    {
        uip.SetTitle = Localizer.GetTextLocalize("Damage");
        // The attack type's integer value indexes listAttack, so the sprite order must follow that
        // enum.
        uip.SetIcon = listAttack[(int)curUnitData.unitStats.attackType];

        var coeff = GameSettings.GetUnitUpgradeCoeff(colorType, lvl);
        var curMinDamage = NetServices.CalculateCoeffDamage(curUnitData.unitStats.minDamage,coeff);
        var curMaxDamage = NetServices.CalculateCoeffDamage(curUnitData.unitStats.maxDamage, coeff);

        var nextLvl = new NextLevel(colorType, lvl);
        var nextCoeff = GameSettings.GetUnitUpgradeCoeff( nextLvl.GetColor, nextLvl.GetLevel);
        // The next-level coefficient is applied to the base damage, as for HP.
        var minDamNextLvl = NetServices.CalculateCoeffDamage(curUnitData.unitStats.minDamage, nextCoeff);
        var maxDamNextLvl = NetServices.CalculateCoeffDamage(curUnitData.unitStats.maxDamage, nextCoeff);

        // The gain adds the growth of both ends of the range: min going 10 to 11 and max going 20
        // to 22 shows "10-20  +3".
        var gain = (minDamNextLvl - curMinDamage) + (maxDamNextLvl - curMaxDamage);

        uip.SetValues = string.Format("{0}-{1}  <color=#4BD61DFF>+{2}</color>", System.Math.Round(curMinDamage), System.Math.Round(curMaxDamage), System.Math.Round(gain));
    }

    private void PTargets(UIUintProperties uip)
    {
        uip.SetTitle = Localizer.GetTextLocalize("Targets");
        uip.SetIcon = target;

        string str = string.Empty;

        // Exactly one flag set picks Ground or Air; both set or neither set falls through to the
        // Ground_Air label.
        if (curUnitData.unitStats.isGroundAttacker == true && curUnitData.unitStats.isAirAttacker == false)
        {
            str =  Localizer.GetTextLocalize("Ground");
        }
        else if (curUnitData.unitStats.isGroundAttacker == false && curUnitData.unitStats.isAirAttacker == true)
        {
            str = Localizer.GetTextLocalize("Air");
        }
        else
        {
            str += Localizer.GetTextLocalize("Ground_Air");
        }
        uip.SetValues = str;
    }

    private void PRange(UIUintProperties uip)
    {
        uip.SetTitle = Localizer.GetTextLocalize("Range");
        uip.SetIcon = range;

        string str = string.Empty;

        // A minimum range is shown only from 100 up, giving for example "150-600"; below 100 only
        // the maximum appears, such as "600".
        if(curUnitData.unitStats.minRange >= 100)
        {
            str += curUnitData.unitStats.minRange.ToString() + "-";
        }
        str += curUnitData.unitStats.maxRange;

        uip.SetValues = str;
    }

    private void PArmor(UIUintProperties uip)
    {
        uip.SetTitle = Localizer.GetTextLocalize("Armor");
        // defType's integer value indexes listArmor, and its enum name is the localization key for
        // the value text.
        uip.SetIcon = listArmor[(int)curUnitData.unitStats.defType];

        uip.SetValues = Localizer.GetTextLocalize(curUnitData.unitStats.defType.ToString());
    }

    private void PAttackSpeed(UIUintProperties uip)
    {
        uip.SetTitle = Localizer.GetTextLocalize("Attack_Speed");
        uip.SetIcon = attackSpeed;

        uip.SetValues = curUnitData.unitStats.attakSpeed.ToString();
    }

    private void PSpeed(UIUintProperties uip)
    {
        uip.SetTitle = Localizer.GetTextLocalize("Speed");
        uip.SetIcon = speed;
        uip.SetValues = curUnitData.unitStats.speed.ToString();
    }

    private void PRespawnTime(UIUintProperties uip)
    {
        uip.SetTitle = Localizer.GetTextLocalize("Respawn_Time");
        uip.SetIcon = time;

        // Respawn time comes from the linked unit's gold divided by 15 and rounded to whole
        // seconds, so 45 gold gives 3 followed by the localized seconds label.
        var linkedUnitData = CoreMenu.myAddress.GetUnitData(curUnitData.linkedKey);
        var secLabel = Localizer.GetTextLocalize("sec.");
        uip.SetValues = string.Format("{0} {1}", System.Math.Round(linkedUnitData.gold / 15f, 0), secLabel);
    }

    #endregion Init

    /// <summary>
    /// Finds the colour and level one step above the given ones. The level rises by one while it
    /// stays within the colour's maximum from LvlUnitGame.GetColorInLevel. Past that maximum, the
    /// level resets to 1 and the colour moves to the next enum value, but never past Red. For a
    /// colour whose maximum is 5, level 3 gives the same colour at level 4, and level 5 gives the
    /// next colour at level 1.
    /// </summary>
    private struct NextLevel
    {
        public NextLevel(UserData.ColorType colorType, int curLvl)
        {
            int nextLvl = curLvl + 1;
            int maxLvl = LvlUnitGame.GetColorInLevel(colorType);
            if (maxLvl < nextLvl)
            {
                GetLevel = 1;
                int col = (int)colorType + 1;
                if (col > (int)UserData.ColorType.Red)
                    col = (int)UserData.ColorType.Red;
                GetColor = (UserData.ColorType)col;
            }
            else
            {
                GetLevel = nextLvl;
                GetColor = colorType;
            }
        }

        public UserData.ColorType GetColor { get; private set; }
        public int GetLevel { get; private set; }
    }
}

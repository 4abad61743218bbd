/*
 * Passive defence that scales incoming force by a fixed fraction on every hit and shortens
 * negative effects applied to its owner.
 */
namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature
{
    using UnityEngine;
    using FightSystem;

    [AddComponentMenu("PlayerObject/Nature/ResistantSkin")]
    class ResistantSkin : Skill, IPassiveSkill
    {
        [Range(0, 100)]
        public float damageReducePercent = 20;

		[Range(0, 100)]
		public float negativeTimeReducePercent = 10;

		public bool IsRezist { get { return true; } }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
        {
            // After Init, damageReducePercent is a fraction. Force 100 with 20 gives a modifier of
            // 20.
            modify = (force * damageReducePercent);

            Activate();

            return true;
        }

        public override ObjectEffect Effect
        { 
            get{ return ObjectEffect.ResistantSkin; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

		public override void Init()
		{
			base.Init ();
			negativeTimeReducePercent /= 100f;
			damageReducePercent /= 100f;

			// Runs each time an effect is added to the owner's controller. Only negative effects
			// are shortened and trigger activation.
			AttackData.EffectController.AddTargetEffect += effect =>
				{
					if(EffectController.IsNegativeSkill(effect))
					{
						AttackData.EffectController.UpdateEffect(effect, actions =>
						         {
							// Shrinks only the remaining time. With negativeTimeReducePercent 10,
							// an effect due to end in 5 s now ends after 4.5 s.
							var time = actions.Time - UnityEngine.Time.time;
							time -= time * negativeTimeReducePercent;
							actions.Time = UnityEngine.Time.time + time;
						});

						Activate();
					}
				};
		}

		public override void ScaleStats (float coef)
		{

		}
    }
}

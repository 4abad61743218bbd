using Assets._Scripts.All;
using Assets._Scripts.Game.Ui;
using Doozy.Engine.Extensions;
using Doozy.Engine.UI;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

namespace Assets._Scripts.Game.Ui
{
}

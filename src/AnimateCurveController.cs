using UnityEngine;

//Звиножебель для анимации перемещений по кривой.
//Можно анимировать перемещение, поворот и объем 

public class AnimateCurveController : MonoBehaviour
{
    //Публичные переменные
    [Header("Перемещения")]
    public AnimationCurve moveCurveX; //Кривая перемещения по Х
    public AnimationCurve moveCurveY; //Кривая перемещения по У
    public bool isMoveFlag = false; //Надо ли двигаваться

    [Header("Повороты")]
    public AnimationCurve rotateCurve; //Кривая поворотов
    public bool isRotateFlag = false; //Надо ли вращатся
    /// <summary>
    /// Если true, угол Z задаётся кривой от начального поворота. Иначе значение кривой прибавляется
    /// к повороту каждый кадр, то есть кривая задаёт скорость вращения.
    /// </summary>
    public bool LeftRightRotation = false; //Нужно ли для 2Д вращения (без сложносочиненных поворотов по осям, только из стороны в сторону, или при выстреле в стороны цели)

    [Header("Размеры")]
    public AnimationCurve scaleCurveX; //Кривая размера по X (читай - ширина)
    public AnimationCurve scaleCurveY; //По Y (высота)
    /// <summary>
    /// При true кривая scaleCurveY не используется.
    /// </summary>
    public bool samescale; //используется иксовая кривая для размера по У
    public bool isScaleFlag = false; //надо ли изменять размер

    //Приватные переменные
    Transform tr; // ссылка на текущий трансформ
    /// <summary>
    /// Позиция, размер и поворот запоминаются один раз в Awake, поэтому при повторном включении
    /// анимация идёт от тех же начальных значений, а не от текущих.
    /// </summary>
    Vector3 startLocalPos = Vector3.zero; //вектор начальной точки анимации на сцене
    Vector3 startLocalScale = Vector3.zero; //вектор начального размер объекта на сцене
    Vector3 startLocalRotation = Vector3.zero; //вектор начального поворота объекта на сцене
    float timeAtCurve; // указатель текущей проанимированной точки на кривой

    //Грузим начальные данные
    void Awake()
    {
        tr = transform;
        startLocalPos = tr.localPosition;
        startLocalScale = tr.localScale;
        startLocalRotation = tr.localEulerAngles;
    }

    //При запуске объекта обнуляем счетчик указателя кривой
    void OnEnable()
    {
        // Сброс времени при каждом включении, чтобы анимация пулового объекта начиналась сначала.
        timeAtCurve = 0;
    }

    //Магия анимации тут
    void Update()
    {
        // Время не ограничено; после конца кривой Evaluate выдаёт значения по режиму wrap самой
        // кривой.
        timeAtCurve += Time.deltaTime;

        //Ежли надо анимировать перемещение - двигаем по кривым отталкиваясь от начальной позиции
        if (isMoveFlag)
        {
            // Значение кривой прибавляется к начальной позиции; Z не меняется.
            tr.localPosition = new Vector3(startLocalPos.x + moveCurveX.Evaluate(timeAtCurve), startLocalPos.y + moveCurveY.Evaluate(timeAtCurve), startLocalPos.z);
        }

        //Если надо анимиоровать поворот - выбираем по либо сумму векторов, либо кручение по оси Z
        if (isRotateFlag)
        {
            if (LeftRightRotation)
            {
                tr.localEulerAngles = new Vector3(startLocalRotation.x, startLocalRotation.y, startLocalRotation.z + rotateCurve.Evaluate(timeAtCurve));
            }
            else
            {
                // Поворот зависит от частоты кадров: при 60 кадрах и значении 2 это 120 градусов в
                // секунду.
                tr.Rotate(Vector3.forward, rotateCurve.Evaluate(timeAtCurve));
            }

        }

        //По аналогии с перемещениями - выбираем либо переменный Х+Y либо переменный только Х, Y сохраняем
        if (isScaleFlag)
        {
            if (samescale)
            {
                // Кривая прибавляется к начальному размеру: при начальном 1 и значении кривой 0.5
                // получается 1.5. Z не трогается.
                tr.localScale = new Vector3(startLocalScale.x + scaleCurveX.Evaluate(timeAtCurve), startLocalScale.y + scaleCurveX.Evaluate(timeAtCurve), tr.localScale.z);
            }
            else
            {
                tr.localScale = new Vector3(startLocalScale.x + scaleCurveX.Evaluate(timeAtCurve), startLocalScale.y + scaleCurveY.Evaluate(timeAtCurve), tr.localScale.z);
            }
        }

    }
}

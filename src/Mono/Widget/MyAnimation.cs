/*
 * Provides simple frame-driven animations. The owner calls update() once per frame until IsEnd is
 * true. Each animation counts down mTime and works out its rate on its first update from the
 * target's state at that moment, so it starts from wherever the target then is. SerialAction and
 * ParallelAction hold child animations and drive them through the same update and InitAnimation
 * calls. InitAnimation restores the time saved by SetTime so an animation can play again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Game.Client.Mono.Widget
{
    //动画基类,各种自定义动画继承该类，实现update方法
    public class MyAnimation
    {
        //动画目标属性
        public Transform Target;

        //动画是否播放完毕
        public bool IsEnd = false;

        //动画播放时间,秒数
        public float mTime = 0;

        //动画原始时间，用于动画作为组件在组合动画中反复播放
        private float original_time = 0;

        //动画是否已被初始化，避免Update执行时反复重新初始化动画参数
        protected bool IsInit = false;

        /// <summary>
        /// The base version does nothing, so a plain MyAnimation never sets IsEnd.
        /// </summary>
        public virtual void update()
        {
        }

        //重设动画状态，组合动画中可重复利用
        public virtual void InitAnimation()
        {
            // The composite classes set mTime directly without SetTime, so for them this resets
            // mTime to 0; their update does not read mTime.
            mTime = original_time;
            IsEnd = false;
            IsInit = false;
        }

        //设置动画播放时间
        protected void SetTime(float time)
        {
            original_time = time;
            mTime = time;
        }




    }
    //组合动画，按照添加顺序一次执行各个动画
    public class SerialAction : MyAnimation
    {
        //包含的动画列表
        private List<MyAnimation> ActionList = new List<MyAnimation>();

        //组合动画的可执行次数
        private int mCount;

        //组合动画的总执行次数，重新初始化时恢复
        private int mTotalCount;

        //当前正在执行的动画索引
        private int mIndex = 0;

        //args为多个动画，count为动画执行的次数
        public SerialAction(int count, params MyAnimation[] args)
        {
            //count<1,默认为1
            mCount = count < 1 ? 1 : count;
            // Total time is the sum of the children times times count; for example, 1 s and 0.5 s
            // with count 3 gives 4.5 s.
            mTotalCount = mCount;

            //添加动画
            foreach (MyAnimation animation in args)
            {
                ActionList.Add(animation);
                mTime += animation.mTime;
            }

            //动画播放多次，则总时间=单次时间*次数
            if (mCount > 1)
            {
                mTime *= mCount;
            }
        }

        /// <summary>
        /// With an empty list nothing runs and IsEnd stays false. When a child has ended, the next
        /// child gets its first update in the same frame; after the last child, a pass is used up
        /// and the list is reset.
        /// </summary>
        public override void update()
        {
            if (mIndex < ActionList.Count)
            {
                //当前动画播放完毕，执行下一动画
                if (ActionList[mIndex].IsEnd)
                {
                    //执行下一动画
                    mIndex++;

                    //动画列表播放完毕一次
                    if (ActionList.Count == mIndex)
                    {
                        mCount--;

                        //还有可播放的次数
                        if (mCount > 0)
                        {
                            mIndex = 0;

                            //初始化各个动画的播放状态
                            foreach (MyAnimation animation in ActionList)
                            {
                                animation.InitAnimation();
                            }

                        }
                        else //播放完毕
                        {
                            IsEnd = true;
                            return;
                        }
                    }
                }

                //执行当前动画的update
                ActionList[mIndex].update();
            }
        }

        /// <summary>
        /// Restores the original repeat count as well as every child.
        /// </summary>
        public override void InitAnimation()
        {
            base.InitAnimation();
            mIndex = 0;
            mCount = mTotalCount;
            //所有动画初始化
            foreach (MyAnimation action in ActionList)
            {
                action.InitAnimation();
            }
        }



    }

    //组合动画，各个动画并发执行，至少执行一个动画的最大时长
    public class ParallelAction : MyAnimation
    {

        //包含的动画列表
        private List<MyAnimation> ActionList = new List<MyAnimation>();


        /// <summary>
        /// Duration is the longest child time; for example, children of 1 s and 2 s give 2 s.
        /// </summary>
        public ParallelAction(params MyAnimation[] args)
        {
            foreach (MyAnimation animation in args)
            {
                ActionList.Add(animation);
                if (animation.mTime > mTime)
                {
                    mTime = animation.mTime;
                }
            }
        }

        /// <summary>
        /// IsEnd is worked out again each frame and is true only when every child has ended; an
        /// empty list ends on the first call.
        /// </summary>
        public override void update()
        {
            IsEnd = true;
            foreach (MyAnimation animation in ActionList)
            {
                animation.update();
                if (!animation.IsEnd)
                {
                    IsEnd = false;
                }
            }
        }

        public override void InitAnimation()
        {
            base.InitAnimation();
            //所有动画初始化
            foreach (MyAnimation animation in ActionList)
            {
                animation.InitAnimation();
            }
        }

    }

    //移动动画，当前物体从当前位置匀速移动到目标位置，如果mTime时间内无法移动到目标，则直接移动并结束动画
    public class MoveTo : MyAnimation
    {
        //移动速率
        private float MoveSpeed = -1;

        //移动目标位置
        private Vector3 MoveTarget = Vector3.zero;

        //构造函数，需要移动的目标/动画时间/目标位置作为参数
        public MoveTo(Transform target, float time, Vector3 Destination)
        {
            Target = target;
            SetTime(time);
            MoveTarget = Destination;
        }

        public override void update()
        {
            if (mTime > 0)
            {
                //第一次更新动画时，需要计算动画需要的参数
                if (!IsInit)
                {
                    // Speed is set once from the distance at the first update, for example 100
                    // units over 0.5 s is 200 units/s; MoveTowards never overshoots the
                    // destination.
                    MoveSpeed = Vector3.Distance(Target.localPosition, MoveTarget) / mTime;
                    IsInit = true;
                }

                //更新动画播放剩余时间
                mTime -= Time.deltaTime;

                //计算当前帧移动的距离
                float distance = MoveSpeed * Time.deltaTime;

                //移动目标
                Target.localPosition = Vector3.MoveTowards(Target.localPosition, MoveTarget, distance);

                //剩余时间小于或等于0，动画播放完毕
                if (mTime <= 0)
                {
                    IsEnd = true;
                }
            }
        }

        //重新设置动画时，速度也需要设置为未初始化状态-1
        public override void InitAnimation()
        {
            base.InitAnimation();
            // Clearing the speed, together with IsInit being reset by the base, makes the next
            // update measure the distance again.
            MoveSpeed = -1;
        }
    }

    //帧动画，播放一系列的帧动画
    public class InFrame : MyAnimation
    {
        //动画播放帧频率
        private int FrameRate;

        //动画播放单帧持续时间
        private float FrameTime;

        //下一帧动画
        private float CurrentTime = 0;

        //当前正在播放的动画帧索引
        private int FrameIndex = 0;

        //各帧动画
        private List<string> mImage = new List<string>();

        //动画是否循环播放
        private bool IsLoop = true;

        //已加载的各帧图片，切帧时复用
        private Dictionary<string, Sprite> mSprites = new Dictionary<string, Sprite>();

        /// <summary>
        /// If the target has no Image, the animation is marked ended and no other field is set.
        /// </summary>
        public InFrame(Transform target, float time, int rate, List<string> image, bool loop = true)
        {
            //目标不是图片
            if (target.GetComponent<Image>() == null)
            {
                IsEnd = true;
                return;
            }
            this.Target = target;
            this.FrameRate = rate;
            this.SetTime(time);
            this.mImage = image;
            this.IsLoop = loop;
            // For example, a rate of 10 gives 0.1 s per frame.
            FrameTime = 1 / (float)FrameRate;
        }

        public override void update()
        {
            //时间用完但还有帧没播放时，继续播放剩下的帧
            if (mTime > 0 || (!IsLoop && FrameIndex < mImage.Count))
            {
                //第一次播放需要初始化播放第一帧的图片
                if (!IsInit)
                {
                    ShowImage(mImage[FrameIndex % mImage.Count]);
                    IsInit = true;
                }

                //累计增加时间
                CurrentTime += Time.deltaTime;

                //如果达到播放新的一帧时间，则切图并计算总时间
                if (CurrentTime > FrameTime)
                {
                    //如果帧频特别高，累计时间可能超过多帧，按整帧扣除剩余时间
                    while (CurrentTime > FrameTime)
                    {
                        mTime -= FrameTime;
                        CurrentTime -= FrameTime;
                    }

                    FrameIndex++;
                    //切换下一帧动画
                    if (IsLoop && FrameIndex >= mImage.Count)
                    {
                        FrameIndex = 0;
                    }

                    if (FrameIndex < mImage.Count)
                    {
                        ShowImage(mImage[FrameIndex % mImage.Count]);
                    }
                }
                //总时间用完且所有帧已播放，动画结束
                if (mTime <= 0 && (IsLoop || FrameIndex >= mImage.Count))
                {
                    IsEnd = true;
                    return;
                }
            }
        }

        //显示一帧图片，加载过的图片复用
        private void ShowImage(string image)
        {
            // Loads each path into the target once and caches the sprite the Image then holds; no
            // mono is passed, so there is no web fallback.
            if (!mSprites.ContainsKey(image))
            {
                LoadImage.LoadTexture(image, Target.gameObject);
                mSprites[image] = Target.GetComponent<Image>().sprite;
            }
            Target.GetComponent<Image>().sprite = mSprites[image];
        }

        //重新初始化时，不必先播放第一帧动画，从头计帧
        public override void InitAnimation()
        {
            base.InitAnimation();
            this.IsInit = true;
            FrameIndex = 0;
            CurrentTime = 0;
        }
    }

    //缩放动画，从指定大小匀速缩小或放大到目标大小
    public class ScaleTo : MyAnimation
    {
        //构造函数
        public ScaleTo(Transform target, float time, Vector3 size)
        {
            Target = target;
            SetTime(time);
            Size = size;

        }
        //Size为动画最终目标尺寸
        private Vector3 Size = Vector3.zero;

        //Speed为缩放速度，向量代表速度的大小和方向
        private Vector3 Speed = Vector3.zero;

        public override void update()
        {
            if (mTime > 0)
            {
                //第一次执行需要计算速度
                if (!IsInit)
                {
                    //当前物体的尺寸
                    Vector3 oldSize = Target.localScale;

                    //计算图片缩放速度
                    Speed = new Vector3((Size.x - oldSize.x) / mTime, (Size.y - oldSize.y) / mTime, 0);
                    IsInit = true;
                }

                //当前缩放 = 上帧缩放 + 当前时间*速度
                Target.localScale = Target.localScale + Speed * Time.deltaTime;
                //剩余动画时间
                mTime -= Time.deltaTime;

                //动画播放完毕，设置动画最终缩放，并告诉外部动画播放完毕
                if (mTime <= 0)
                {
                    // The final snap sets all three axes, including z, from Size.
                    Target.localScale = Size;
                    IsEnd = true;
                }
            }
        }

        //初始化动画时，需要重新计算速度
        public override void InitAnimation()
        {
            base.InitAnimation();
            Speed = Vector3.zero;
        }
    }

    //旋转动画，绕z轴相对当前角度旋转指定的角度（顺时针和逆时针）
    public class Rotate : MyAnimation
    {

        //Angle为相对当前旋转角度
        private Vector3 Angle = Vector3.zero;

        //Speed为旋转速度
        private Vector3 Speed = Vector3.zero;

        public Rotate(Transform target, float time, Vector3 angle)
        {
            Target = target;
            SetTime(time);
            Angle = angle;
        }

        public override void update()
        {
            if (mTime > 0)
            {
                //第一次播放计算角速度
                if (!IsInit)
                {
                    //角速度 = 总偏移角度/总时间
                    Speed = Angle / mTime;
                    IsInit = true;
                }

                //角度变化，最后一帧只需要旋转剩余的角度
                Target.Rotate(Speed * (mTime < Time.deltaTime ? mTime : Time.deltaTime));

                //计算剩余时间
                mTime -= Time.deltaTime;

                //播放完毕，结束动画
                if (mTime <= 0)
                {
                    IsEnd = true;
                    return;
                }
            }
        }

        //重新初始化时，需要重设角速度为0
        public override void InitAnimation()
        {
            base.InitAnimation();
            Speed = Vector3.zero;
        }
    }

    //旋转动画，绕z轴相对当前角度旋转到指定的角度（顺时针和逆时针）
    public class RotateTo : MyAnimation
    {

        //Angle为动画最终角度,为绝对角度
        private Vector3 Angle = Vector3.zero;

        //Speed为旋转速度
        private Vector3 Speed = Vector3.zero;

        public RotateTo(Transform target, float time, Vector3 angle)
        {
            Target = target;
            SetTime(time);
            Angle = angle;
        }

        public override void update()
        {
            if (mTime > 0)
            {
                //第一次播放计算角速度
                if (!IsInit)
                {
                    //将目标角度约束在正负360度之间（-360,360）。例如： Angle = 223.444，Angle%360f = 223.444f, Angle = 730.564,Angle%360f = 10.564f
                    Vector3 nextAngle = new Vector3(Angle.x % 360, Angle.y % 360, Angle.z % 360);

                    //当前角度大于0（欧拉角不超过180），则正常计算欧拉角；当前角度小于0，则将欧拉角约束在（-360,0）
                    Vector3 curAngle = new Vector3(Target.localRotation.eulerAngles.x <= 180 ? Target.localRotation.eulerAngles.x : Target.localRotation.eulerAngles.x - 360,
                                                   Target.localRotation.eulerAngles.y <= 180 ? Target.localRotation.eulerAngles.y : Target.localRotation.eulerAngles.y - 360,
                                                   Target.localRotation.eulerAngles.z <= 180 ? Target.localRotation.eulerAngles.z : Target.localRotation.eulerAngles.z - 360);

                    //计算角速度
                    Speed = (nextAngle - curAngle) / mTime;

                    IsInit = true;
                }

                //角度变化，最后一帧只需要旋转剩余的角度
                Target.Rotate(Speed * (mTime < Time.deltaTime ? mTime : Time.deltaTime));

                //计算剩余时间
                mTime -= Time.deltaTime;

                //播放完毕，结束动画
                if (mTime <= 0)
                {
                    IsEnd = true;
                    return;
                }
            }
        }

        //重新初始化时，需要重设角速度为0
        public override void InitAnimation()
        {
            base.InitAnimation();
            Speed = Vector3.zero;
        }
    }
}

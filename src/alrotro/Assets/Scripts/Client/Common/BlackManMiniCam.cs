using UnityEngine;

//大黑牛教官模型，为了方便脚本挂载
public class BlackManMiniCam :SparkBehaviour{

}

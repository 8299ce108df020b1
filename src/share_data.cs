/*
 * Declares shared enumerations for seasons, weather, tree species and objects. Season, Tree and
 * Objects start with none, so their default value is none, while Weather defaults to sun.
 */
using UnityEngine;

public enum Season
{
    none,
    spring,
    summer,
    autume,
    winter
}
public enum Weather
{
    sun, 
    cloud, 
    rain, 
    rainbow_mor, 
    rainbow_aft
}
public enum Tree
{
    none,
    prunus, //中国梅花
    cerasus,    //日本樱花
    amygdalus,  //桃树
    armeniacaV,
    armeniacaM,
    malus,      //苹果树
    pyrus,       //梨树
    bombax,      //木棉
    yulania,     //木兰
    cynometra,  //紫荆花
};
public enum Objects
{
    none,
    SunLight,
    StarLight,
    Water,
    BirdSongs,
    Video,
}

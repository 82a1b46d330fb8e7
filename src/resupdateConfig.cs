/*
 * Holds the Korean status and error texts shown during the resource update, as fields that can be
 * changed per instance.
 */
using UnityEngine;

public class resupdateConfig {
	public string strInit = "초기화 중";
	public string strGetVer = "버전 확인 중";
	public string strReadyUpdate = "업데이트 대기 중";
	public string strInstallApk = "apk 설치 화면으로 이동합니다";
	public string strExplain = "세계를 구축 중입니다. 데이터는 소모되지 않습니다";
	public string strUnZip = "압축 푸는 중";
	public string strVerify = "연결 서버를 확인하세요";
	public string strDownloadFail = "다운로드 실패";
	public string strLoading = "다운로드 중입니다. 잠시만 기다리세요";
	/// <summary>
	/// The {0} placeholder takes the number of megabytes to free, through string.Format.
	/// </summary>
	public string strNotEnough = "저장 공간이 부족합니다. {0}MB의 공간을 확보해주세요";
	public string strUpdate = "업데이트 중";
	public string strDownloadApk = "apk 다운로드";
	public string strUnZipFail = "압축 풀기 실패";
	public string strGoAppStore = "앱스토어에서 새 버전을 설치해주세요";
}

/*
 * Rates this machine's CPU, GPU, memory and download speed, colouring each indicator green, yellow
 * or red, and chooses a video quality level. StartTest greys the indicators, swaps the buttons,
 * starts the LoadImage coroutine, then runs the hardware checks at once. The coroutine times a
 * large image download, reports a bandwidth index, restores the buttons and saves videoQuality to
 * PlayerPrefs, which Awake reads back with 1 as the default. CancelTest stops the download part.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ResourceCheck : MonoBehaviour
{
    GameObject resourceWinow;
    public Image cpuCheckImage;
    public Image gpuCheckImage;
    public Image memoryCheckImage;
    public Image bandwidthCheckImage;
    public TMP_Text bandwidthText;
    public GameObject startButton;
    public GameObject cancelButton;
    public GameObject DoneButton;

    public Color green = Color.green;
    public Color yellow = Color.yellow;
    public Color red = Color.red;
    public Color gray = Color.gray;
    public static event System.Action<int> onBandwidthTest = (a) => { };
    public GameObject bandwidthLoading;

    private static bool firstCheck = false;

    private void Awake()
    {
        DroneSettings.videoQuality = PlayerPrefs.GetInt("videoQuality", 1);
        // ResourceCanvas must exist as a direct child, or this throws.
        resourceWinow = transform.Find("ResourceCanvas").gameObject;
    }

    public void OpenResoureCheck()
    {
        resourceWinow.SetActive(true);
    }

    public void CloseResourceCheck()
    {
        resourceWinow.SetActive(false);
    }

    public void CancelTest()
    {
        // Stopping the coroutine skips its own ending, so the buttons and loader are restored
        // here, and videoQuality is not saved.
        this.StopAllCoroutines();
        EnableStart();
        bandwidthLoading.SetActive(false);
    }

    void EnableStart()
    {
        DoneButton.SetActive(true);
        startButton.SetActive(true);
        cancelButton.SetActive(false);
    }

    void DisableStart()
    {
        DoneButton.SetActive(false);
        startButton.SetActive(false);
        cancelButton.SetActive(true);
    }
    public void StartTest()
    {
        

        cpuCheckImage.color = gray;
        gpuCheckImage.color  =gray;
        memoryCheckImage.color = gray;
        bandwidthCheckImage.color = gray;
        DisableStart();
        bandwidthLoading.SetActive(true);
        StartCoroutine(LoadImage());
        




        // Frequency is in MHz. Four cores at 2400 rate yellow, one core at 3000 also yellow, and
        // one core at 2000 red.
        if (SystemInfo.processorCount >= 2)
        {
            if (SystemInfo.processorFrequency > 2500)
            {
                cpuCheckImage.color = green;
            }
            else
            {
                cpuCheckImage.color = yellow;
            }
        }
        else
        {
            if (SystemInfo.processorFrequency > 2500)
            {
                cpuCheckImage.color = yellow;
            }
            else
            {
                cpuCheckImage.color = red;
            }
        }


        //GPU tier
        if (SystemInfo.graphicsShaderLevel >= 40 && SystemInfo.graphicsMemorySize >= 2000)
        {
            gpuCheckImage.color = green;
        }
        else if (SystemInfo.graphicsShaderLevel >= 30 && SystemInfo.graphicsMemorySize >= 1000)
        {
            gpuCheckImage.color = yellow;
        }
        else
        {
            gpuCheckImage.color = red;
        }

        // System memory is in MB, so 4096 rates yellow.
        if (SystemInfo.systemMemorySize >= 8000)
        {
            memoryCheckImage.color = green;
        }
        else if (SystemInfo.systemMemorySize >= 3000)
        {
            memoryCheckImage.color = yellow;
        }
        else
        {
            memoryCheckImage.color = red;
        }
    }

    IEnumerator LoadImage()
    {
        // The --lowstream argument skips the download and forces quality 2. That branch ends after
        // one frame without the button reset and save that follow the download.
        bool isLowStream = false;
        string[] args = System.Environment.GetCommandLineArgs();
        if (args != null)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--lowstream")
                {
                    isLowStream = true;
                }
            }
        }
        if (isLowStream)
        {
            DroneSettings.videoQuality = 2;
            yield return new WaitForEndOfFrame();
        }
        else
        {
            // Later assignments win: the default is replaced by videoServer when set, and both are
            // replaced by baseUrl when the private server option is 1.
            string url = "http://video.dronestream.example/data/image_10mb.png";
            if (!string.IsNullOrEmpty(DroneSettings.videoServer))
            {
                url = "http://" + DroneSettings.videoServer + "/data/image_10mb.png";
            }
            if (ServerSettingsPopup.privateServerSelected == 1)
            {
                url = DroneSettings.baseUrl + "data/image_10mb.png";
            }
            Debug.Log("url " + url);
            bandwidthText.text = "";
            // Time.time advances per frame, so the measured time includes frame granularity.
            float time = Time.time;
            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
            {
                yield return uwr.SendWebRequest();
                if (uwr.result != UnityWebRequest.Result.Success)
                {
                    // A failed request rates red, sets quality 3 and raises no onBandwidthTest
                    // event.
                    bandwidthCheckImage.color = red;
                    DroneSettings.videoQuality = 3;
                    Debug.Log(uwr.error);
                }
                else
                {
                    Texture2D retrievedTexture = DownloadHandlerTexture.GetContent(uwr);
                    float delta = Time.time - time;
                    Debug.Log(" download time " + (Time.time - time));
                    //convert to megabits
                    int mbps = (int)(80f / delta);
                    bandwidthText.text = mbps.ToString()+"Mbps";
                    int bwIndex = 0;
                    // A value equal to thresholdLow falls to red, since only a value strictly
                    // above it rates yellow. This branch leaves videoQuality unchanged and reports
                    // only the index.
                    if (mbps >= ServerSelection.thresholdNormal)
                    {
                        //full
                        bandwidthCheckImage.color = green;
                        bwIndex = 0;
                    }
                    else 
                    if (mbps > ServerSelection.thresholdLow)
                    {
                        //intermediate 
                        bandwidthCheckImage.color = yellow;
                        bwIndex = 1;
                    }
                    //low
                    else
                    {
                        bandwidthCheckImage.color = red;
                        bwIndex = 2;
                    }
                    onBandwidthTest?.Invoke(bwIndex);

                }
            }
            EnableStart();
            bandwidthLoading.SetActive(false);
            // The quality is saved after failure too, so a failed test persists level 3.
            PlayerPrefs.SetInt("videoQuality", DroneSettings.videoQuality);
            PlayerPrefs.Save();
        }

       
    }
}

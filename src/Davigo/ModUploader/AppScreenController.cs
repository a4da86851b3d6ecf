/*
 * Switches between child AppScreen objects so that one is active at a time. Awake indexes every
 * child AppScreen by ScreenType, including inactive ones, then hides them all and opens Account.
 * EnterScreen raises OnScreenChange only when the target differs from the current screen. It then
 * deactivates all screens and calls Exit on the old screen's IExit components. Finally it
 * activates the new screen and calls Enter on its IEnter components, so listeners see the change
 * before the new screen's Enter runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Davigo.ModUploader
{
    public class AppScreenController : SingletonBehaviour<AppScreenController>
    {
        public event Action OnScreenChange;
        
        private readonly Dictionary<ScreenType, AppScreen> appScreenDictionary = new Dictionary<ScreenType, AppScreen>();
        private AppScreen currentScreen;
        public AppScreen CurrentScreen => currentScreen;

        private void Awake()
        {
            foreach (var screen in GetComponentsInChildren<AppScreen>(true))
            {
                var screenType = screen.ScreenType;

                // On a duplicate ScreenType the first screen found keeps the slot; the later one
                // is only logged and can never be entered.
                if (appScreenDictionary.ContainsKey(screenType))
                {
                    Debug.LogError($"Duplicate key {screenType}. Suspects: {appScreenDictionary[screenType].gameObject.name} and {screen.gameObject.name}.");
                }
                else
                {
                    appScreenDictionary.Add(screenType, screen);
                }
            }

            DisableMenus();
            EnterScreen(ScreenType.Account);
        }

        private void DisableMenus()
        {
            foreach (var screen in appScreenDictionary.Values)
                screen.gameObject.SetActive(false);
        }

        /// <summary>
        /// Switches screens first, then returns the named component from the new screen's root
        /// GameObject; if it is absent this throws after the switch has already happened.
        /// </summary>
        public T EnterScreen<T>(ScreenType screenType) where T : Component
        {
            var screen = EnterScreen(screenType);
            var screenComponent = screen.GetComponent<T>();

            if (screenComponent == null)
            {
                throw new Exception($"Did not find component of type {typeof(T)} on screen {screen.name}");
            }

            return screenComponent;
        }

        public AppScreen EnterScreen(ScreenType appScreenType)
        {
            if (!appScreenDictionary.ContainsKey(appScreenType))
            {
                throw new Exception($"No screen of type {appScreenType} found.");
            }
            
            // Reference comparison: re-entering the current screen, as ReEnterScreen does, skips
            // OnScreenChange, so BackButton and ErrorDisplay keep their state.
            if (currentScreen != appScreenDictionary[appScreenType])
            {
                OnScreenChange?.Invoke();
            }

            DisableMenus();

            if (currentScreen != null)
            {
                // Exit hooks search inactive children too, because DisableMenus has just
                // deactivated the old screen.
                foreach (var exitable in currentScreen.GetComponentsInChildren<IExit>(true))
                {
                   exitable.Exit(); 
                }
            }
            
            currentScreen = appScreenDictionary[appScreenType];
            
            currentScreen.gameObject.SetActive(true);
            
            // Without the include-inactive flag, only IEnter components on active objects of the
            // new screen get Enter.
            foreach (var enterable in currentScreen.GetComponentsInChildren<IEnter>())
            {
                enterable.Enter(); 
            }
            
            return currentScreen;
        }

        /// <summary>
        /// Runs the full exit and enter cycle on the same screen without firing OnScreenChange; it
        /// needs a current screen, which Awake sets.
        /// </summary>
        public void ReEnterScreen()
        {
            EnterScreen(currentScreen.ScreenType);
        }
    }
}
